namespace Rendario.Chess.CADB
{
    public struct Common {
        public static int OLD = -1;
    }
}
