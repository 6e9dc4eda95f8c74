using System;

namespace Rendario.Chess.CADB
{
    public struct Common {
        public static int OLD = -1;
    }

    // A field of a Record. Stored as its length (Int32) and as many bytes; length 0 = undefined
    public class Field : IReadable
    {
        public string sMeaning;
        public Type Type;       // class of the field: Field, ChessField
        public int Flags;       // Masks

        // the bytes stored, a char a byte; null when undefined
        protected string data;

        public static Field Create(FieldInfo info)
        {
            // info.Type must be Field or a subclass with a parameterless constructor. Only Flags
            // is taken here; Record copies sMeaning and Type.
            Field f = (Field)Activator.CreateInstance(info.Type);
            f.Flags = info.Flags;
            return f;
        }

        public bool IsUndefined()
        {
            return data == null;
        }

        public void SetUndefined()
        {
            data = null;
        }

        public virtual void ReadFrom(IBasicTypeReader ar)
        {
            int len = ar.ReadInt32();
            // A length of 0 or less reads no text and leaves the field undefined, so an empty
            // value reads as undefined.
            data = len > 0 ? ar.ReadString(len) : null;
        }
    }
}
