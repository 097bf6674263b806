/*
 * Keeps menu items in a one-column table, re-centred on screen after each addition. The selection
 * is whichever item is focused, found by scanning each item's IsFocus, so no index is stored.
 */
using System.Collections.Generic;
using Nez;
using Nez.UI;
using GalnoLio;

namespace QualeLia.UI
{
    public class Menu
    {
        private List<MenuImage> itemList;
        private Table table;

        private int SelectIndex
        {
            get
            {
                // Returns the first focused item, or -1 when none is focused.
                for (int i = 0; i < itemList.Count; i++)
                {
                    var menuImage = itemList[i];
                    if (menuImage.IsFocus)
                        return i;
                }

                return -1;
            }
        }

        private MenuImage SelectedItem
        {
            get { return itemList[SelectIndex]; }
        }

        public int Count
        {
            get { return itemList.Count; }
        }

        public Menu(Container root)
        {
            table = root.AddElement(new Table());
            itemList = new List<MenuImage>();
        }

        public void AddItem(MenuImage item)
        {
            itemList.Add(item);
            table.Add(item.Image);
            table.Row();

            table.Center();
            table.SetPosition(BaseGameScene.Width / 2 - table.GetWidth() / 2f, BaseGameScene.Height / 2 - table.GetHeight() / 2f);
        }

        public void Select(int index)
        {
            if (index >= Count) return;
            if (index < 0) return;

            if (SelectIndex != -1)
            {
                SelectedItem.UnFocus();
            }

            itemList[index].Focus();
        }

        public void Move(int dir)
        {
            int index = SelectIndex;
            index += dir;
            // The index is clamped, not wrapped: with 3 items, index 2 plus 1 stays 2. With
            // nothing selected, -1 plus 1 selects item 0.
            index = Mathf.Clamp(index, 0, Count - 1);
            Select(index);
        }

        public void Commit()
        {
            SelectedItem.Commit();
        }
    }
}
