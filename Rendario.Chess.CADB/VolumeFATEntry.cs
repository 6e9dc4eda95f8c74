/*
 * One cluster of a file: offset in file, heap position, length.
 */
namespace Rendario.Chess.CADB
{
    public struct VolumeFATEntry
    {
        public int FileAddr;
        public int HeapAddr;
        public int Len;
        public bool Modified;
    }
}
