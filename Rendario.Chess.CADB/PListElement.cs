using System;
namespace Rendario.Chess.CADB
{
	// A piece list and the side to move
	public class PListElement : ICloneable
	{
		public ushort[] List;
		public bool Black;

		public object Clone()
		{
			PListElement pe = new PListElement();
			// The array is cloned so that later changes to List don't alter a pushed snapshot.
			pe.List = (ushort[])List.Clone();
			pe.Black = Black;
			return pe;
		}
	}
}
