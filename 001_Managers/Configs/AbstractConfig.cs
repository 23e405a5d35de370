using System.Collections.Generic;
using System.Text.Json;
using Managers;

namespace Configs
{
    public delegate void Action();

    /// <summary>
    /// A data table: LoadData reads its rows and then calls the finish callback.
    /// </summary>
    public abstract class AbstractConfig
    {
        protected readonly Action finishCallback;
        public int id;

        protected AbstractConfig()
        {
        }

        protected AbstractConfig(Action finishCallback)
        {
            this.finishCallback = finishCallback;
        }

        public abstract void LoadData(ConfigManager mgr);
    }

    /// <summary>
    /// Rows of table T, read from Jsons/&lt;T&gt;.json (a downloaded copy wins over the shipped one):
    /// an array of objects whose keys are T's field names. A filter matches a row when each key
    /// names a field whose value Equals the filter value.
    /// </summary>
    public abstract class AbstractConfig<T> : AbstractConfig where T : AbstractConfig<T>
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };
        private static List<T> rows = new List<T>();

        protected AbstractConfig()
        {
        }

        protected AbstractConfig(Action finishCallback) : base(finishCallback)
        {
        }

        public override void LoadData(ConfigManager mgr)
        {
            mgr.StartCoroutine(Util.FileUtil.GetLocalDownloadFileBytes("Jsons", GetType().Name + ".json", (bytes, payload) =>
            {
                rows = JsonSerializer.Deserialize<List<T>>(bytes, JsonOptions);
                finishCallback?.Invoke();
            }));
        }

        public static T findById(int id)
        {
            return rows.Find(row => row.id == id);
        }

        public static T findOne(Dictionary<string, object> cond)
        {
            return rows.Find(row => Matches(row, cond));
        }

        public static List<T> findAll(Dictionary<string, object> cond)
        {
            return rows.FindAll(row => Matches(row, cond));
        }

        private static bool Matches(T row, Dictionary<string, object> cond)
        {
            foreach (KeyValuePair<string, object> kv in cond)
            {
                if (!Equals(typeof(T).GetField(kv.Key).GetValue(row), kv.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
