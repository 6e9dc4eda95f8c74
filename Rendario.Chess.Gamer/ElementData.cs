namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// define some classes which can be used as results of Nota.NotationElements function
	/// this classes define the text and notation tree structure
	/// </summary>

    /// <summary>
    /// define the ElementData class as a base class for another classes.
    /// </summary>
	public class ElementData {
        /// <summary>
        /// text representation of this class
        /// </summary>
		public string Text;		
		public ElementData(string text) {Text=text;}
	}

    /// <summary>
    /// define the MoveElementData class as a class memorises the text and move counter in this class
    /// </summary>
	public class MoveElementData: ElementData {
		public int Counter;
		public MoveElementData(string text, int counter):base(text) {Counter=counter;}
	}

    /// <summary>
    /// define the VariantsElementData class, as the variant of the move memorised in this class.
    /// </summary>
	public class VariantsElementData: ElementData {
		public ElementData[][] Variants;

		/// <summary>
		/// Text stays null, and each Variants[i] is null until assigned; IsSimple reads every
		/// Variants[i].Length, so fill all slots first.
		/// </summary>
		public VariantsElementData(int numVariants):base(null) {Variants=new ElementData[numVariants][];}

		/// <summary>
		/// Simple means at most three variants, none holding a nested VariantsElementData; four
		/// variants, or one nested element, gives false.
		/// </summary>
		public bool IsSimple() {
			if(Variants.Length>3) return false;
			else {
				for(int i=0;i<Variants.Length;i++) {
					for(int j=0;j<Variants[i].Length;j++)
						if(Variants[i][j] is VariantsElementData) return false;
				}
				return true;
			}
		}
	}
}
