namespace Rendario.Chess.Gamer
{
	public delegate void EPDEntryReader (EPDEntry e);
}
