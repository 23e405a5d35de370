/*
 * Operation kinds with fixed values; StageSol's operation search produces only store.
 */
namespace Splendor
{
	public enum OperateType
	{
		takeEle = 0,
		buy = 1,
		store = 2,
	}
}
