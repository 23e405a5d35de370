/*
 * Config row of a stage: eleven fields of ints, bools and strings, with foodElements, foodCardNum,
 * foodBoardNum and winParam kept as raw text; neither constructor assigns any of them.
 */
namespace Configs
{
    public class StageConfig : AbstractConfig<StageConfig>
    {
        public string name;
        public int chapterId;
        public int playerNum;
        public bool online;
        public string foodElements;
        public string foodCardNum;
        public string foodBoardNum;
        public bool foodCardConst;
        public int winType;
        public string winParam;
        public bool recordReplay;

        public StageConfig()
        {
        }

        public StageConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
