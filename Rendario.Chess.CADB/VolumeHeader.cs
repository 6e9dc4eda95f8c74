/*
 * Header at the start of a volume file. It is read in order as a 64-byte user signature, a 64-byte
 * format signature that Volume checks, the root directory entry, and 128 trailing bytes kept as
 * Unused.
 */
namespace Rendario.Chess.CADB
{
	public class VolumeHeader : IReadable
	{
        // MEMBERS
        // Business Members
        public string UserSignature;
        public string Signature;
        public VolumeDirEntry RootDirEntry;
        public string Unused;

        public VolumeHeader() {}

        public VolumeHeader(StreamArray ar)
        {
            ReadFrom(ar);
        }

        public void ReadFrom(IBasicTypeReader ar)
        {
            UserSignature   = ar.ReadStringZ(64);
            Signature       = ar.ReadStringZ(64);
            RootDirEntry = new VolumeDirEntry( ar );
            Unused = ar.ReadString(128);
        }
	}
}
