/*
 * Opens a volume file, checks the header signature and loads the whole directory into memory. The
 * directory is itself a file inside the volume, reached through the root entry in the header. It
 * is read by a VolumeArray with DirID int.MinValue, which skips the name lookup that would need
 * the directory not yet loaded. Other VolumeArray instances later search Directory and read
 * through the shared FilePointer.
 */
using System;

namespace Rendario.Chess.CADB
{
    public class Volume
    {
        // VolCrDirEntry.Flags constants
        public const int VolumeDirFlag = 0x1;
        public const int VolumeFileFlag = 0x2;
        public const int VolumeFNameBufLen = 228;

        private const string Volume0101Signature = "\nData Pro Volume format. Version 1.1";

        // MEMBERS
        private ByteDiskArray br;
        private long FFirstUnused;

        public VolumeHeader Header;
        private VolumeDirEntry[] directory;
        public VolumeDirEntry[] Directory { get { return directory; } }

        // CONSTRUCTORS
        public Volume(string name)
        {
            br = new ByteDiskArray(name);
            Header = new VolumeHeader();
            br.ReadTo(Header);

            if (Header.Signature != Volume0101Signature)
                throw new Exception("ARRAY_InvalidVolumeVersion");
            FFirstUnused = br.SizeInBytes;

            // creating VolumeArray for directory and reading all directory structure
            VolumeArray DirArr = new VolumeArray(name, this, int.MinValue);
            DirArr.SetRecSize(VolumeDirEntry.SizeInBytes);
            DirArr.RecordType = typeof(VolumeDirEntry);
            // Each Read returns the next 256-byte entry, because the array's position starts at
            // zero and advances one record per call.
            directory = new VolumeDirEntry[DirArr.SizeInRecords];
            for (int i = 0; i < DirArr.SizeInRecords; i++)
                directory[i] = (VolumeDirEntry)DirArr.Read();
        }

        // PROPERTIES
        public ByteDiskArray FilePointer { get { return this.br; } }
    }
}
