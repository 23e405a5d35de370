// Stand-in for HybridCLR: loading AOT metadata answers from whether the bytes are a .NET assembly image.
using System;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace HybridCLR
{
    public enum HomologousImageMode
    {
        Consistent,
        SuperSet,
    }

    public enum LoadImageErrorCode
    {
        OK = 0,
        BAD_IMAGE_FORMAT,
        NOT_IMPLEMENT,
        AOT_ASSEMBLY_NOT_FIND,
        HOMOLOGOUS_ONLY_SUPPORT_AOT_ASSEMBLY,
        HOMOLOGOUS_ASSEMBLY_HAS_LOADED,
        INVALID_HOMOLOGOUS_MODE,
        PDB_BAD_FILE,
    }

    public static class RuntimeApi
    {
        /// <summary>OK for a .NET assembly image with metadata, BAD_IMAGE_FORMAT otherwise, INVALID_HOMOLOGOUS_MODE for an undefined mode.</summary>
        public static LoadImageErrorCode LoadMetadataForAOTAssembly(byte[] dllBytes, HomologousImageMode mode)
        {
            if (!Enum.IsDefined(mode))
            {
                return LoadImageErrorCode.INVALID_HOMOLOGOUS_MODE;
            }
            if (dllBytes == null)
            {
                return LoadImageErrorCode.BAD_IMAGE_FORMAT;
            }
            try
            {
                using PEReader reader = new PEReader(new MemoryStream(dllBytes));
                if (!reader.HasMetadata)
                {
                    return LoadImageErrorCode.BAD_IMAGE_FORMAT;
                }
                reader.GetMetadataReader();
                return LoadImageErrorCode.OK;
            }
            catch (BadImageFormatException)
            {
                return LoadImageErrorCode.BAD_IMAGE_FORMAT;
            }
        }
    }
}
