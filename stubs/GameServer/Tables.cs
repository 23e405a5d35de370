// Stand-in for the game's server: the rows of the project's config tables (the game's own row classes) that dealing a game reads.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    /// <summary>StageConfig, FoodConfig, NobleConfig and StageFoodSeqConfig read from StreamingAssets/Jsons.</summary>
    public class Tables
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public List<Configs.StageConfig> Stages;
        public List<Configs.FoodConfig> Foods;
        public List<Configs.NobleConfig> Nobles;
        public List<Configs.StageFoodSeqConfig> Seqs;

        public static Tables Load(string dir)
        {
            return new Tables
            {
                Stages = Read<Configs.StageConfig>(dir, "StageConfig"),
                Foods = Read<Configs.FoodConfig>(dir, "FoodConfig"),
                Nobles = Read<Configs.NobleConfig>(dir, "NobleConfig"),
                Seqs = Read<Configs.StageFoodSeqConfig>(dir, "StageFoodSeqConfig")
            };
        }

        public Configs.FoodConfig Food(int id)
        {
            return Foods.First(f => f.id == id);
        }

        private static List<T> Read<T>(string dir, string table)
        {
            return JsonSerializer.Deserialize<List<T>>(File.ReadAllText(Path.Combine(dir, table + ".json")), Options);
        }
    }
}
