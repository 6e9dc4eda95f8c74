/*
 * Contract for objects that fill their fields from an IBasicTypeReader.
 */
namespace Rendario.Chess.CADB
{
    public interface IReadable
    {
        void ReadFrom(IBasicTypeReader ar);
    }
}
