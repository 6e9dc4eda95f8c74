/*
 * Declares move-tree element kinds, game outcomes and the callbacks a game reader receives.
 */
namespace Rendario.Chess.CADB
{
    public enum ElementType { Move=1, OpVar, ClVar, Text, Position }

    public enum GameResult { NoResult, Draw, WhiteWon, BlackWon, Unknown }
    public interface IGameReader
    {
        void GameReset();
        void GameAddStop();
        void GameAddElement(Element e);
    }
}
