/*
 * Player progress stored as plain text, one "Key,Value" line per field. Serialize writes all eight
 * fields as UTF-8 lines ending in '\n'. Deserialize rebuilds an object from that text: unknown
 * keys are ignored, missing keys keep their defaults, and a value that is not an integer makes
 * int.Parse throw. For example, "EnemiesKilled,12\n" sets EnemiesKilled to 12.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QualeLia
{
    public class SaveGameData
    {
        //记录最新进入的工程索引
        public int MaxCompleteWorld = 0;
        //被杀死的红敌总数
        public int EnemiesKilled = 0;
        //玩家使用无限剑的次数
        public int ArrowsSlashed = 0;
        //记录玩家进入游戏的次数
        public int EnterGameTimes;
        //对应4个world的完成状态（毫无特殊通过 - 0、完成至少一个随机关卡 - 1、通过至少一个随机关卡和通过一个隐藏关 - 2、通过所有隐藏关卡 - 3）
        public int World01Status;
        public int World02Status;
        public int World03Status;
        public int World04Status;

        /// <summary>
        /// Reads everything left in the reader, then parses that text.
        /// </summary>
        public static SaveGameData Deserialize(StreamReader streamReader)
        {
            var content = streamReader.ReadToEnd();
            return Deserialize(content);
        }

        public static SaveGameData Deserialize(string content)
        {
            var data = new SaveGameData();

            var infoDic = new Dictionary<string, int>();
            // With "\r\n" line endings the value keeps a trailing '\r', which int.Parse accepts as
            // trailing whitespace.
            var arrList = content.Split('\n');
            foreach (var stringItem in arrList)
            {
                if (string.IsNullOrEmpty(stringItem)) continue;
                var itemArr = stringItem.Split(',');
                // Lines without a comma are skipped. With more than one comma, only the first two
                // fields are used.
                if (itemArr.Length == 1) continue;
                var childKey = itemArr[0];
                var childValue = itemArr[1];
                // When a key repeats, the first occurrence wins and later ones are ignored.
                if (!infoDic.ContainsKey(childKey)) infoDic.Add(childKey, int.Parse(childValue));
            }

            if (infoDic.TryGetValue("MaxCompleteWorld", out var maxCompleteWorld)) data.MaxCompleteWorld = maxCompleteWorld;
            if (infoDic.TryGetValue("EnterGameTimes", out var enterGameTimes)) data.EnterGameTimes = enterGameTimes;
            if (infoDic.TryGetValue("World01Status", out var world01Status)) data.World01Status = world01Status;
            if (infoDic.TryGetValue("World02Status", out var world02Status)) data.World02Status = world02Status;
            if (infoDic.TryGetValue("World03Status", out var world03Status)) data.World03Status = world03Status;
            if (infoDic.TryGetValue("World04Status", out var world04Status)) data.World04Status = world04Status;
            if (infoDic.TryGetValue("EnemiesKilled", out var enemiesKilled)) data.EnemiesKilled = enemiesKilled;
            if (infoDic.TryGetValue("ArrowsSlashed", out var arrowsSlashed)) data.ArrowsSlashed = arrowsSlashed;
            return data;
        }

        /// <summary>
        /// The stream is written at its current position and is not flushed or closed here; the
        /// caller owns it.
        /// </summary>
        public void Serialize(Stream stream)
        {
            var obj = new Dictionary<string, int>();
            obj.Add("MaxCompleteWorld", MaxCompleteWorld);
            obj.Add("EnterGameTimes", EnterGameTimes);
            obj.Add("World01Status", World01Status);
            obj.Add("World02Status", World02Status);
            obj.Add("World03Status", World03Status);
            obj.Add("World04Status", World04Status);
            obj.Add("EnemiesKilled", EnemiesKilled);
            obj.Add("ArrowsSlashed", ArrowsSlashed);

            foreach (var pair in obj)
            {
                // Example: EnterGameTimes 3 is written as "EnterGameTimes,3\n", which Deserialize
                // reads back as 3.
                var dataStr = pair.Key + "," + pair.Value.ToString() + "\n";
                var data = Encoding.UTF8.GetBytes(dataStr);
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
