/*
 * Bit flags combined in a field's Flags. Record tests KeyFieldFlag with a bitwise AND to find its
 * key field.
 */
namespace Rendario.Chess.CADB
{
    // Constants that compose PatternMeaning flags
    public struct Masks {
        public static int LibRefIndexModeFlag       = 0x01;
        public static int KeyFieldFlag              = 0x02;
        public static int DescendingSortOrder       = 0x04;
        public static int ChessPackedModeFlag       = 0x08;
        public static int FieldCriterionFlag        = 0x10000;
    }
}
