/*
 * Reads one file stored inside a volume as a continuous byte stream spread over scattered
 * clusters. SetRecSize must be called before any read. It picks the directory entry, sets the
 * record and byte sizes, and loads up to four blocks of 64 cluster entries into FAT, each entry
 * tagged with its cumulative offset in the file. ReadBytesTo maps the current byte position to a
 * cluster by bisection and copies across consecutive clusters from the shared volume file. The
 * typed readers and Read all go through ReadBytesTo, and Seek moves the position by whole records.
 */
using System;
using System.IO;

namespace Rendario.Chess.CADB
{
    public class VolumeArray : AbstractArray
    {
        // Volume FAT entries structure
        private class FATClusterStruct : IReadable
        {
            /// <summary>
            /// Holds the cluster's position in the volume file and its byte count, read as two
            /// Int32 values.
            /// </summary>
            public int HeapAddr, Len;
            
            public void ReadFrom(IBasicTypeReader ar){
                HeapAddr = ar.ReadInt32();
                Len = ar.ReadInt32();
            }
        }
        
        // MEMBERS
        // Managed Members
        private Volume volume;
        private ByteDiskArray br;
        private string FileName;
        private VolumeDirEntry DirEntry;
        private int DirEntryNum;
        private int NClusters;
        /// <summary>
        /// Has room for four blocks of 64 entries, one block per FATClusterAddr slot of a directory
        /// entry.
        /// </summary>
        private VolumeFATEntry[] FAT = new VolumeFATEntry[ 256 ];
        // Business Members
        private int currentIndex;    // pointer to current position

        /// <summary>
        /// DirID int.MinValue selects the root directory file and skips both validation and the
        /// name lookup. Any other DirID must be non-negative with a non-empty name. The first
        /// directory entry whose FName and DirID both match is used.
        /// </summary>
        public VolumeArray( string name, Volume baseVolume, int DirID )
        {
            volume = baseVolume;
            br = baseVolume.FilePointer;
            FileName = name;
            if (DirID != int.MinValue)
            {
                if (DirID < 0) throw new Exception("ARRAY_InvalidVolumeDirectoryID");
                if (name.Length == 0) throw new Exception("ARRAY_EmptyFileName");
            }
            
            // getting directory number
            DirEntryNum = -1;
            if (DirID != int.MinValue)
            {
                for(int i = 0; i < volume.Directory.Length; i++)
                {
                    VolumeDirEntry VolCrDirEnt = volume.Directory[ i ];
                    if (VolCrDirEnt.FName == name && VolCrDirEnt.DirID == DirID)
                    {
                        DirEntryNum = i;
                        break;
                    }
                }
                if (DirEntryNum==-1)
                    throw new Exception("ARRAY_FileNotFound");
            }
        }

        /// <summary>
        /// Must run before reading, because it binds the directory entry, derives the sizes and
        /// builds FAT. Example: FSize 1000 with recSize 256 gives 3 whole records; the last 232
        /// bytes can still be read byte-wise but cannot be reached by Seek.
        /// </summary>
        public override void SetRecSize(int recSize)
        {
            if (recSize <= 0) throw new ArgumentException("Specified record size isn't valid", "recSize");

            // initialization of proper fields
            if (DirEntryNum < 0)
                DirEntry = volume.Header.RootDirEntry;
            else
                DirEntry = volume.Directory[ DirEntryNum ];
            if (DirEntry.FSize < 0) throw new InvalidDataException("ARRAY_InvalidFileSize");
            this.recordSize = recSize;
            sizeInBytes = DirEntry.FSize;
            sizeInRecords = sizeInBytes / recordSize;

            NClusters = 0;
            int i, len = 0;
            VolumeArray.FATClusterStruct[] FATClusterBuffer = new FATClusterStruct[ 64 ];
            // Each non-zero cluster address points at a block of 64 entries. A zero address is
            // skipped, and this call does not fill those 64 FAT slots.
            for (int j = 0; j < 4; j++)
            {
                int AddrInFile;
                if (DirEntry.FATClusterAddr[ j ] == 0) continue;

                AddrInFile = DirEntry.FATClusterAddr[ j ];
                if (AddrInFile < 0) throw new InvalidDataException("ARRAY_InvalidFATClusterAddress");
                br.ReadTo( AddrInFile, typeof( VolumeArray.FATClusterStruct ), FATClusterBuffer, 64 );
                for( i = 0; i < 64; i++)
                {
                    int CurEnt = j * 64 + i;
                    // Rejecting a Len larger than int.MaxValue - len keeps the running total, and
                    // so every FileAddr, inside int range.
                    if (FATClusterBuffer[ i ].HeapAddr < 0 || FATClusterBuffer[ i ].Len < 0 ||
                        FATClusterBuffer[ i ].Len > int.MaxValue - len)
                        throw new InvalidDataException("ARRAY_InvalidFATEntry");
                    // FileAddr is the cluster's starting offset within the file. Example: lengths
                    // 100, 50 and 80 give FileAddr 0, 100 and 150, and NClusters 3.
                    FAT[CurEnt].FileAddr = len;
                    FAT[CurEnt].HeapAddr = FATClusterBuffer[ i ].HeapAddr;
                    FAT[CurEnt].Len = FATClusterBuffer[ i ].Len;
                    FAT[CurEnt].Modified = false;
                    len += FAT[CurEnt].Len;
                    if (FAT[CurEnt].Len > 0)
                        NClusters++;
                }
            }
            // A file larger than the sum of its cluster lengths is rejected. A smaller file is
            // accepted, leaving the end of its clusters unused.
            if (sizeInBytes > len) throw new InvalidDataException("ARRAY_InvalidFileSize");
        }

        public override void ReadBytesTo(byte[] target, int offset, int nBytes)
        {
            // Variables
            int offset_in_file = currentIndex;
            // The position advances before the copy, so sequential calls continue where the
            // previous one stopped.
            currentIndex += nBytes;
            int NBytesLeft = nBytes;
            int i = -1;
            int j = NClusters - 1, k;
            // No clusters or a negative position leaves nothing to read from. A zero-byte request
            // passes without touching FAT.
            if (NBytesLeft > 0 && (NClusters <= 0 || offset_in_file < 0))
                throw new EndOfStreamException("ARRAY_ReadBeyondEnd");
            // searching needed cluster via bisection
            if (NBytesLeft>0)
            if (offset_in_file < FAT[j].FileAddr)
            {
                // Bisection keeps FAT[i].FileAddr <= offset_in_file < FAT[j].FileAddr, with i = -1
                // standing below the first cluster, until i and j are adjacent. Example with
                // FileAddr 0, 100, 150 and offset 120: k = 0 gives i = 0, k = 1 gives i = 1, and
                // the loop stops at cluster 1. An offset at or past the last cluster's start skips
                // the search and uses that last cluster.
                while (j - i > 1)
                    if (offset_in_file >= FAT[k = (i + j) / 2].FileAddr)
                        i = k;
                    else
                        j = k;
            }
            else
                i = j;
            // Copies from cluster i onward and moves to the next cluster when the current one is
            // used up. Continuing the example with 40 bytes wanted at offset 120: min(50 - 20, 40)
            // = 30 bytes come from cluster 1 starting at its HeapAddr + 20, then 10 bytes come
            // from cluster 2 starting at its HeapAddr.
            while (NBytesLeft > 0)
            {
                // Stops with an exception when the read runs past the last FAT slot.
                if (i < 0 || i >= FAT.Length)
                    throw new EndOfStreamException("ARRAY_ReadBeyondEnd");
                int HeapStart = FAT[i].HeapAddr + offset_in_file - FAT[i].FileAddr;
                int NBytesToRead = System.Math.Min(FAT[i].Len - (offset_in_file - FAT[i].FileAddr), NBytesLeft);
                // A negative count means the offset lies past the end of cluster i, for example
                // beyond the last cluster's data.
                if (NBytesToRead < 0)
                    throw new EndOfStreamException("ARRAY_ReadBeyondEnd");
                br.ReadBytesTo(HeapStart, target, offset, NBytesToRead);
                i++;
                offset_in_file += NBytesToRead;
                NBytesLeft -= NBytesToRead;
                offset += NBytesToRead;
            }
        }

        // expects that nRecords*this.RecSize <= 2^31 ( maxsize of MemoryStream and int32)
        public MemoryStream ReadToStream(int nRecords) {return new MemoryStream(ReadBytes(nRecords*recordSize));}
        /// <summary>
        /// Reads nBytes from the current byte position, ignoring record boundaries, and wraps them
        /// for parsing in memory.
        /// </summary>
        public MemoryStream ReadBytesToStream(int nBytes) { return new MemoryStream(ReadBytes(nBytes)); }

        /// <summary>
        /// Reads exactly one record's bytes, so the position advances by recordSize even when
        /// ReadFrom consumes fewer. The bytes are then parsed from memory. Returns null when no
        /// record type is set.
        /// </summary>
        public override object Read()
        {
            if (recordType == null)
                return null;
            IReadable obj = System.Activator.CreateInstance(recordType) as IReadable;
            if (obj == null)
                throw new Exception("Record type must be IReadable");
            MemoryArray ar = new MemoryArray(ReadToStream(1));
            obj.ReadFrom(ar);
            ar.Close();
            return obj;
        }

        public override byte ReadByte()
        {
            byte[] a = new byte[1];
            ReadBytesTo(a, 0, 1);
            return a[0];
        }

        /// <summary>
        /// pos counts records and is turned into a byte position. Example: pos 3 with recordSize
        /// 256 starts reading at byte 768.
        /// </summary>
        public override void Seek(int pos)
        {
            if (pos < 0 || pos >= SizeInRecords) throw new ArgumentOutOfRangeException("Seek position is out of range");
            currentIndex = pos*recordSize;
        }

        /// <summary>
        /// Reads four bytes and decodes them with BinaryReader, which uses little-endian order.
        /// </summary>
        public override int ReadInt32()
        {
            BinaryReader br = new BinaryReader(ReadBytesToStream(sizeof(Int32)));
            int res = br.ReadInt32();
            br.Close();
            return res;
        }

        /// <summary>
        /// Reads len bytes and lets MemoryArray decode them as a string.
        /// </summary>
        public override string ReadString(int len)
        {
            return new MemoryArray(ReadBytesToStream(len)).ReadString(len);
        }

        /// <summary>
        /// Valid only with record size 1, where SizeInBytes records equal SizeInBytes bytes. It
        /// reads that many bytes from the current position into a MemoryArray, also set to record
        /// size 1.
        /// </summary>
        public MemoryArray CreateMemoryArray()
        {
            if (this.recordSize != 1) throw new Exception("For this call to be valid record size should be equal to 1");
            MemoryArray ma = new MemoryArray(ReadToStream(this.SizeInBytes));
            ma.SetRecSize(1);
            return ma;
        }
    }
}
