/*
 * Holds one record's fields, built from a RecordPattern. Each Field is created as its FieldInfo's
 * type and gets that FieldInfo's flags, meaning and type. ReadFrom fills the fields in pattern
 * order. A key field, if present, decides whether the record counts as undefined.
 */
using System;

namespace Rendario.Chess.CADB
{
    public class Record : IReadable
    {
        // MEMBERS
        private int KeyFieldNum;
        private Field[] items;

        // CONSTRUCTORS
        public Record ( RecordPattern p ){
            if (p==null) throw new ArgumentNullException("p", "Record pattern is null");
            KeyFieldNum = -1;
            items = new Field[ p.Count ];
            for(int i=0; i<p.Count; i++) {
                items[i] = Field.Create(p[i]);
                items[i].sMeaning = p[i].sMeaning;
                items[i].Type = p[i].Type;
                // If several fields carry the key flag, the last one wins.
                if ((items[i].Flags & Masks.KeyFieldFlag) != 0)
                    KeyFieldNum = i;
            }
        }

        // PROPERTIES
        public int Count{ 
            get{ return items.Length; }
        }

        public Field this[int index]{
            get{ return( items[index] ); }
            set{ items[index] = value; }
        }
        
        // METHODS
        public bool IsUndefined(){
            // With a key field, only that field's state counts. Otherwise the record is undefined
            // only when every field is, so an empty record counts as undefined.
            if (KeyFieldNum >= 0)
                return this[KeyFieldNum].IsUndefined();

            for(int i=0; i<Count; i++)
                if (!this[i].IsUndefined())
                    return false;
            return true;
        }
        
        /// <summary>
        /// Returns the record itself so calls can be chained.
        /// </summary>
        public Record SetUndefined(){
            for(int i=0; i<Count; i++)
                this[i].SetUndefined();
                return this;
        }

        // reads the fields one after another
        public void ReadFrom(IBasicTypeReader ar){
            for(int i=0; i<Count; i++)
                this[i].ReadFrom(ar);
        }

        public void SetGameReader(IGameReader reader)
        {
            // Only fields that are ChessField instances receive the reader; other fields are left
            // alone.
            for (int i = 0; i < Count; i++)
                if (this[i] is ChessField)
                    ((ChessField)this[i]).GameReader = reader;
        }
    }
}
