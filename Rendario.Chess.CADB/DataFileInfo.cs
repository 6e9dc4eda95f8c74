namespace Rendario.Chess.CADB
{
    // Used to store basic info about records
    public struct DataFileInfo
    {
        // Record pattern and ploce in recorder record pattern
        public int NFields;
        public int StartFieldNum;
        public bool AllFixed;
        public int FixedRecordLength;
    }
}
