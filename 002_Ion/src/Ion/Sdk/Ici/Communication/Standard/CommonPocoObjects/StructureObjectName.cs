/*
 * Plain data holder pairing a name, an id, an integer type and a source text line with a list of
 * links that starts empty.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects
{
    class StructureObjectName
    {
        public string Name { get; set; }
        public string OriginalId { get; set; }
        public int Type { get; set; }
        public string OriginalStringLine { get; set; }
        public List<LevelIndexAndType> Links { get; set; } = new List<LevelIndexAndType>();
    }
}
