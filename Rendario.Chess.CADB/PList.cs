/*
 * Holds a 36-entry list seeded from an initial table plus a Black flag; Push stacks a Clone, and
 * Pop restores the most recent one, so calls pair like undo.
 */
using System;
namespace Rendario.Chess.CADB
{
	public class PList : PListElement
	{
		private System.Collections.Stack stack;

		public PList()
		{
			List = new ushort[36];
			Array.Copy(CFTables.CA2PListInitial,0,List,0,36);
			Black=false;
			stack = new System.Collections.Stack();
		}

		public void Push()
		{
			stack.Push(Clone());
		}

		public void Pop()
		{
			if (stack.Count==0) throw new Exception ("Stack is empty!");
			PListElement pe = (PListElement)stack.Pop();
			// Copying into the existing array, rather than assigning pe.List, keeps the same List
			// object in use.
			Array.Copy(pe.List,0,List,0,36);
			Black = pe.Black;
		}
	}
}
