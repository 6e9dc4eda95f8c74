/*
 * Directory entry of a volume, holding the owning directory ID, flags, file size, four FAT
 * cluster-block addresses and a name. It is read as seven Int32 values followed by a
 * zero-terminated name from a 228-byte buffer, which with the 28 integer bytes matches
 * SizeInBytes.
 */
using System;

namespace Rendario.Chess.CADB
{
    public class VolumeDirEntry : IReadable
    {
        public const int SizeInBytes = 256;

        public int DirID = 0;
        public int Flags = 0;
        public int FSize = 0;
        public int[] FATClusterAddr = new int[4];
        public string FName = null;

        public VolumeDirEntry() {}

        public VolumeDirEntry(IBasicTypeReader ar){
            ReadFrom(ar);
        }

        public void ReadFrom(IBasicTypeReader ar)
        {
            DirID = ar.ReadInt32();
            Flags = ar.ReadInt32();
            FSize = ar.ReadInt32();
            for (int i = 0; i < 4; i++)
                FATClusterAddr[i] = ar.ReadInt32();
            FName = ar.ReadStringZ(Volume.VolumeFNameBufLen);
        }
    }
}
