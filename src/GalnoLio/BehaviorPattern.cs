/*
 * Keeps an ordered list of behavior types and a cursor into it, so a caller can step through a
 * sequence one behavior at a time. Add appends types, Next advances the cursor and CurrentName
 * reports the type name at the cursor. Past the end, a looping pattern wraps to the first entry,
 * while a non-looping one stays on the last entry and sets IsFinished. Reset rewinds the cursor
 * and also empties the list, so types must be added again after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalnoLio
{
    public class BehaviorPattern
    {
        private List<Type> behaviorList;
        private int index;
        public bool IsLast {
            get {
                // This is also true for an empty list or a list with one entry, since Count - 1 is
                // then -1 or 0.
                return index >= behaviorList.Count - 1;
            }
        }
        public int Count { get { return behaviorList.Count; } }
        public string CurrentName {
            get {
                Type type = behaviorList[index];
                // Keeps the part after the last dot, e.g. "GalnoLio.IdleBehavior" gives
                // "IdleBehavior". Throws on an empty list.
                string[] ss = type.ToString().Split(new char[] { '.' });
                string name = ss[ss.Length - 1];
                return name;
            }
        }

        /// <summary>
        /// 是否循环设置
        /// </summary>
        public bool IsLoop = false;
        public bool IsFinished = false;

        public BehaviorPattern()
        {
            behaviorList = new List<Type>();
            index = 0;
            IsFinished = false;
        }

        public void Reset()
        {
            index = 0;
            IsFinished = false;
            Clear();
        }
        private void Clear()
        {
            behaviorList.Clear();
        }

        public void Add(Type type)
        {
            behaviorList.Add(type);
        }

        public void Next()
        {
            index += 1;
            if (index >= behaviorList.Count)
            {
                if (!IsLoop)
                {
                    // Clamps the cursor to the last entry. With an empty list, this sets index to
                    // -1.
                    index = behaviorList.Count - 1;
                    IsFinished = true;
                }
                else
                    index = 0;
            }
        }

        
    }
}
