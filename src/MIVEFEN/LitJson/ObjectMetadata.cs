/*
 * Bundles a property map, a dictionary flag and an element type for one reflected type.
 * ElementType reads as typeof(JsonData) until another type is set, and setting null brings that
 * default back on the next read.
 */
using System;
using System.Collections.Generic;

namespace MIVEFEN.LitJson
{
    internal struct ObjectMetadata
    {
        private Type elemType;

        public IDictionary<string, PropertyMetadata> Properties { get; set; }

        public bool IsDictionary { get; set; }

        public Type ElementType
        {
            get
            {
                if (elemType == null)
                {
                    elemType = typeof(JsonData);
                }

                return elemType;
            }
            set
            {
                elemType = value;
            }
        }
    }
}
