/*
 * Wraps an IciStructureObject in a tree node that also records a level, a position, a parent id
 * and links. The position and the wrapped object can be set in either order, because each setter
 * copies the position into the object's VintageData.LevelPossitionIndex once both are present.
 * AddChild keeps two trees in step: this node's ChildList and the wrapped objects' Children and
 * Parent.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ici.Data.StructureObjects;

namespace Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects
{
    class StructureObjectWithLinks
    {
        /// <summary>
        /// -1 marks the position as unset, and the StructureObject setter copies only values above
        /// -1.
        /// </summary>
        private int _levelPossition = -1;                
        public int Level { get; set; }
        public int LevelPossiton { get => _levelPossition;
            set 
            {
                _levelPossition = value;
                if (StructureObject != null)
                {
                    StructureObject.VintageData.LevelPossitionIndex = value;
                }
            } 
        }        
        public List<LevelIndexAndType> Links { get; set; } = new List<LevelIndexAndType>();
        public string ParrentGuId { get; set; }
        /// <summary>
        /// Reads through to the wrapped object, so StructureObject must be set before this is read.
        /// </summary>
        public string GuId => StructureObject.Guid;
        private IciStructureObject _structureObject;

        public IciStructureObject StructureObject { get => _structureObject;
            set 
            {
                _structureObject = value;
                // Applies a position that was set before the object was attached.
                if (LevelPossiton > -1)
                {
                    _structureObject.VintageData.LevelPossitionIndex = LevelPossiton;
                }                    
            }
        }

        public List<StructureObjectWithLinks> ChildList = new List<StructureObjectWithLinks>();

        public StructureObjectWithLinks()
        {

        }

        public StructureObjectWithLinks(IciStructureObject structureObject)
        {
            StructureObject = structureObject;
        }

        internal void SetGuId(string guId)
        {
            StructureObject.Guid = guId;
        }

        internal void SetStructureObjectName(string name)
        {
            _structureObject.Name = name;
        }

        internal string GetStructureObjectName()
        {
            return _structureObject.Name;
        }

        internal void AddChild(StructureObjectWithLinks structureObject)
        {
            // A child without a wrapped object is rejected, since both trees are updated below.
            if(structureObject == null || structureObject.StructureObject == null)
                throw new Exception("Cannot add null child to collection");
            ChildList.Add(structureObject);
            StructureObject.Children.Add(structureObject.StructureObject);
            structureObject.StructureObject.Parent = StructureObject;

        }

        public override string ToString()
        {            
            return StructureObject.Name+" "+StructureObject.Guid;
        }
    }
}
