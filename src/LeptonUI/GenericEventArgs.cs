/*
 * Generic EventArgs subclass that carries one value of any type in its settable Data property.
 */
using System;

namespace LeptonUI
{
    public class GenericEventArgs<TEventDataType> : EventArgs
    {
        private TEventDataType _data;

        public TEventDataType Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
