/*
 * Fixed-length list of FieldInfo that describes a record's fields. Record builds its fields from
 * it in index order.
 */
using System;

namespace Rendario.Chess.CADB
{
    public class RecordPattern:ICloneable
    {
        // MEMBERS
        private FieldInfo[] items;

        public int Count{
            get{ return items.Length; }
        }

        //PROPERTIES
        public FieldInfo this[int index]{
            set { items[index] = value; }
            get{ return items[index]; }
        }

        // METHODS
        // parameters: c/n of record members
        public RecordPattern( int count ){
            items = new FieldInfo[count];
        }
        
        public object Clone(){
            RecordPattern temp = new RecordPattern ( Count );
            // Makes a deep copy by cloning each FieldInfo, so every slot must be set before Clone
            // is called.
            for(int i=0; i<items.Length; i++) temp[i] = (FieldInfo)items[i].Clone();
            return temp;
        }
    }
}
