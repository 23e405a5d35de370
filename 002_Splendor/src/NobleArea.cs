/*
 * Creates one NobleItem per noble passed in and keeps them keyed by the noble's Idx. If two nobles
 * share an Idx, the later item replaces the earlier one in the dictionary, though both items are
 * created.
 */
using System.Collections.Generic;
using BaseUI;
using Managers;

namespace Splendor
{
    public class NobleArea: UIItem
    {
        private Dictionary<int, NobleItem> _nobleItems = new Dictionary<int, NobleItem>();
        public Dictionary<int, NobleItem> NobleItems { get => _nobleItems; set => _nobleItems = value; }

        public override void Init0(Dictionary<string, object> param)
        {
            Dictionary<int, NobleInfo> nobles = (Dictionary<int, NobleInfo>)param["nobleInfos"];

            foreach (var noble in nobles.Values)
            {
                NobleItem nobleItem = UIManager.GetInst().CreateUIItem<NobleItem>("splendor.ab", "NobleItem", gameObject,
                new (){
                    {"nobleId", noble.Id},
                    {"nobleIdx", noble.Idx}
                },true);
                _nobleItems[noble.Idx] = nobleItem;
            }
        }


    }
}
