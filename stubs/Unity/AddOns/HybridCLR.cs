// Stand-in for HybridCLR: loading AOT metadata, which always answers OK.
namespace HybridCLR
{
    public enum HomologousImageMode
    {
        SuperSet,
    }

    public enum LoadImageErrorCode
    {
        OK = 0,
    }

    public static class RuntimeApi
    {
        public static LoadImageErrorCode LoadMetadataForAOTAssembly(byte[] dllBytes, HomologousImageMode mode)
        {
            return LoadImageErrorCode.OK;
        }
    }
}
