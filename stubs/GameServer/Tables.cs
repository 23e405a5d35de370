// Stand-in for the game's server: the rows of the project's config tables that dealing a game reads.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class StageRow
    {
        public int id;
        public int playerNum;
        public bool online;
        public string foodElements;
        public string foodCardNum;
        public string foodBoardNum;
        public bool foodCardConst;
        public int winType;
        public string winParam;
    }

    public class FoodRow
    {
        public int id;
        public int lv;
        public int score;
        public int foodElement;
        public string requireFoodElements;
        public bool guideCard;
    }

    public class NobleRow
    {
        public int id;
        public int score;
        public string reqFoods;
    }

    public class StageFoodSeqRow
    {
        public int stageId;
        public int idx;
        public int cardId;
    }

    /// <summary>StageConfig, FoodConfig, NobleConfig and StageFoodSeqConfig read from StreamingAssets/Jsons.</summary>
    public class Tables
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public List<StageRow> Stages;
        public List<FoodRow> Foods;
        public List<NobleRow> Nobles;
        public List<StageFoodSeqRow> Seqs;

        public static Tables Load(string dir)
        {
            return new Tables
            {
                Stages = Read<StageRow>(dir, "StageConfig"),
                Foods = Read<FoodRow>(dir, "FoodConfig"),
                Nobles = Read<NobleRow>(dir, "NobleConfig"),
                Seqs = Read<StageFoodSeqRow>(dir, "StageFoodSeqConfig")
            };
        }

        public FoodRow Food(int id)
        {
            return Foods.First(f => f.id == id);
        }

        private static List<T> Read<T>(string dir, string table)
        {
            return JsonSerializer.Deserialize<List<T>>(File.ReadAllText(Path.Combine(dir, table + ".json")), Options);
        }
    }
}
