using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TestStepLib;

namespace TestStepLib.TestPlan
{
    /// <summary>
    /// Defines a set of entities that represent a tree-structure of variable/value and active-testid
    /// </summary>
    public class TestMapSet
    {
        /// <summary>
        /// Filled only by Initialize. Until it runs, GetActiveChildId and GetChildTestIdsForParent
        /// treat every id as unmapped and return it as its own child.
        /// </summary>
        readonly List<int> mParentTestIds = new List<int>();

        /// <summary>
        /// This represents an element in the TestMapSet tree. It consists of a MapVariable element and an integer
        /// element for what the active testId is if the Mapvariable is one of the tests under construction.
        /// </summary>
        public class Map
        {
            [XmlElement("Variable")]
            public MapVariable MapVariable;

            [XmlAttribute("parentid")]
            public int ParentTestId;
        }

        /// <summary>
        /// This is a representation of a variable. It is named and it can have a list of several possible values.
        /// Based on what a config variable is set to, one of the values should be active
        /// </summary>
        public class MapVariable
        {
            [XmlAttribute("name")]
            public string Name;

            [XmlArray("Values")]
            [XmlArrayItem("Value")]
            public MapValue[] MapValues;
        }

        /// <summary>
        /// This is a named value that can be part of a MapVariable, either with
        /// a hardcoded childID/testid or with an embedded MapVariable (to recursively build
        /// our tree)
        /// </summary>
        public class MapValue
        {
            [XmlAttribute("name")]
            public string Name;

            [XmlElement("childid")]
            public string ChildTestId;

            [XmlElement("Variable")]
            public MapVariable EmbeddedMapVariable;

            /// <summary>
            /// A value needs a name plus a child id or an embedded variable. When both are set, the
            /// searches use the child id and ignore the embedded variable.
            /// </summary>
            public bool IsValid()
            {
                if (string.IsNullOrEmpty(Name)) return false;
                if (string.IsNullOrEmpty(ChildTestId) && EmbeddedMapVariable == null) return false;

                return true;
            }

            public string GetInvalidStateDescription()
            {
                if (string.IsNullOrEmpty(Name)) return "No name provided.";

                if (string.IsNullOrEmpty(ChildTestId) && EmbeddedMapVariable == null)
                {
                    return "Has neither a child test ID nor an embedded map variable";
                }

                return string.Empty;
            }
        }

        [XmlArrayItem("Map")]
        [XmlArray("Maps")]
        public Map[] Maps;

        /// <summary>
        /// After deserializing a config xml to this object, call Init to make sure it is valid
        /// Currently, this accumulates parentId's, checks for dups, and throws FormatException if 
        /// dup found.
        /// </summary>
        public void Initialize()
        {
            // Call once per deserialized object. The list is never cleared, so a second call finds
            // every parentid already present and throws. A null Maps array throws
            // NullReferenceException here.
            foreach (Map m in Maps)
            {
                if (mParentTestIds.Contains(m.ParentTestId))
                {
                    throw new FormatException("In testmap.xml, Map parentid=" + m.ParentTestId + " is listed more than once.");
                }
                mParentTestIds.Add(m.ParentTestId);
            }
        }

        /// <summary>
        /// Returns what the parent test ID is for the passed in ChildTestId
        /// This may or may not be the same as the childTestId.
        /// </summary>
        /// <param name="childTestId"></param>
        /// <returns></returns>
        public int GetParentTestId(int childTestId)
        {
            // The first map whose tree holds the child wins. An id found in no tree is its own
            // parent: child 12 under parentid 10 gives 10, while 99 found nowhere gives 99.
            foreach (Map map in Maps)
            {
                bool isMatch = mRecursiveSearchForChildId(map.MapVariable, childTestId);
                if (isMatch) return map.ParentTestId;
            }

            return childTestId;
        }

        /// <summary>
        /// Given a permutationParentId, return what the active childId should be based on the TestMapSet sturcplure
        /// </summary>
        /// <param name="permutationParentId"></param>
        /// <returns></returns>
        public int GetActiveChildId(int permutationParentId)
        {
            // se if we are a defined mainTestId, if not, we are our only childId.
            if (!mParentTestIds.Contains(permutationParentId)) return permutationParentId;

            foreach (Map map in Maps)
            {
                if (map.ParentTestId == permutationParentId)
                {
                    // The path starts as "ID 10" and each matched level appends to it, so error
                    // messages name the full branch taken.
                    int activeTestId = mRecursiveSearchForActiveChildId(map.MapVariable, "ID " + map.ParentTestId);
                    // -2 means a variable on the path is not defined in Config; the caller gets
                    // -1. -1 means the variable is defined but none of its values is "1.0", which
                    // is thrown as ArgumentException.
                    if (activeTestId == -2)
                        return -1;

                    if (activeTestId == -1) throw new ArgumentException();
                    return activeTestId;
                }
            }

            // Reached only if mParentTestIds holds an id that no current Map has, which means Maps
            // was replaced after Initialize.
            throw new SystemException("Internal error: failed to process parentID " + permutationParentId);
        }

        /// <summary>
        /// For the passed in parentId, return a list of all of the testids that are childrent of this parent.
        /// These may or may not be what is active -- this helps us manage configs that are defined in the text file.
        /// </summary>
        /// <param name="permutationParentId"></param>
        /// <returns></returns>
        public List<int> GetChildTestIdsForParent(int permutationParentId)
        {
            List<int> result = new List<int>();
            if (!mParentTestIds.Contains(permutationParentId))
            {
                result.Add(permutationParentId);
                return result;
            }

            foreach (Map map in Maps)
            {
                if (map.ParentTestId == permutationParentId)
                {
                    try
                    {
                        // Collects ids from every map with this parentid. After Initialize there
                        // is exactly one. Child ids that cannot be parsed are skipped, not
                        // reported.
                        mRecursiveSearchForAllChildIds(map.MapVariable, ref result);
                    }
                    catch (FormatException)
                    {
                        throw new FormatException("In testmap.xml, Map parentid=" + map.ParentTestId + " is improperly formatted.");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This is a public routine to return a list of PermutationTerms (name-value-name-value...) for a child test
        /// There may be different required terms depending up how the testmapst was constructed
        /// </summary>
        /// <param name="childId"></param>
        /// <returns></returns>
        public List<PermutationTerm> GetRequiredPermutationTermsForChild(int childId)
        {
            List<PermutationTerm> requiredTerms = new List<PermutationTerm>();

            // A child that belongs to no map and is not itself a parentid yields an empty list.
            int parentId = this.GetParentTestId(childId);
            foreach (Map map in Maps)
            {
                if (map.ParentTestId == parentId)
                {
                    try
                    {
                        // Terms come back innermost first: the leaf variable's term is added
                        // before its ancestors'.
                        mRecursiveSearchForChildsRequiredPermutationTerms(childId, map.MapVariable, requiredTerms);
                    }
                    catch (FormatException fe)
                    {
                        throw new FormatException("In testmap.xml, Map parentid=" + map.ParentTestId + " is improperly formatted. " + fe.Message);
                    }
                }
            }
            return requiredTerms;
        }

        /// <summary>
        /// This routine recursively searches a MapVariable tree and returns true if the passed in value is a child in the tree.
        /// </summary>
        /// <param name="mapVariable"></param>
        /// <param name="permutationChildId"></param>
        /// <returns></returns>
        private bool mRecursiveSearchForChildId(MapVariable mapVariable, int permutationChildId)
        {
            foreach (MapValue value in mapVariable.MapValues)
            {
                // an embedded variable does not have a child test id
                if (value.ChildTestId == null)
                {
                    // A value with neither a child id nor an embedded variable ends the search at
                    // this level, so later sibling values are not examined.
                    if (value.EmbeddedMapVariable == null) return false;
                    bool isEmbeddedMatch = mRecursiveSearchForChildId(value.EmbeddedMapVariable, permutationChildId);
                    if (isEmbeddedMatch) return true;                   
                    continue;
                }

                // if the childid cannot be parsed, stop searching.
                int childId;
                try { childId = int.Parse(value.ChildTestId); }
                catch (FormatException) { return false; }

                // we finally get the match
                if (childId == permutationChildId) return true;
            }

            return false;
        }

        /// <summary>
        /// This routine recursively searches a MapVariable tree and returns all of the legal child test ids
        /// found in the tree. 
        /// </summary>
        /// <param name="mapVariable"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        static void mRecursiveSearchForAllChildIds(MapVariable mapVariable, ref List<int> result)
        {
            // Ids are added depth-first in document order; duplicates are kept.
            foreach (MapValue value in mapVariable.MapValues)
            {
                // a map variable value does not always have a hard-coded childid
                if (value.ChildTestId != null)
                {
                    try
                    {
                        // if the existing ChildId cannot be parse, ignore it, otherwise add it to the list
                        int childId = int.Parse(value.ChildTestId);
                        result.Add(childId);
                    }
                    catch (FormatException)
                    {

                    }
                }

                // embedded variables are recursive, always try to recurse
                if (value.EmbeddedMapVariable != null)  mRecursiveSearchForAllChildIds(value.EmbeddedMapVariable, ref result);
            }
        }

        /// <summary>
        /// This routine recursively searches a MapVariable tree and returns the child TestId for the set of 
        /// config variables that are set to be active. 
        /// </summary>
        /// <param name="pVar"></param>
        /// <param name="cumulativePath"> during recursion, this keeps track of our path so we can be good about giving good error messages</param>
        /// <returns>-2 if the variable is not defined in the config, -1 if no value is active</returns>
        private int mRecursiveSearchForActiveChildId(MapVariable pVar, string cumulativePath)
        {
            // The defined-check sits inside the loop, so a variable with no values returns -1, not
            // -2.
            foreach (MapValue value in pVar.MapValues)
            {
                // if the variable value is not defined in the config file, then stop looking
                if (Config.GetInstance().GetVariable(pVar.Name) == string.Empty) return -2;

                // if the variable value is set to 1, then recusrively look down the tree
                if (Config.GetInstance().GetVariable(value.Name) == "1.0")
                {
                    cumulativePath += ", Variable " + pVar.Name + ", Value " + value.Name;

                    // if we get a value with no childid when we are looking for it, an embedded structure
                    if (value.ChildTestId == null)
                    {
                        if (value.EmbeddedMapVariable == null)
                        {
                            // should only get here during development 
                            throw new FormatException("In testmap.xml, " + cumulativePath + " provides neither a childid nor an embedded Variable (case sensitive)");
                        }

                        return mRecursiveSearchForActiveChildId(value.EmbeddedMapVariable, cumulativePath);
                    }

                    // a matching value with a childid inside the structure
                    int activeTestId;
                    try
                    {
                        activeTestId = int.Parse(value.ChildTestId);
                    }
                    catch (FormatException)
                    {
                        throw new FormatException("In testmap.xml, " + cumulativePath + " has an invalid testID: " + value.ChildTestId);
                    }
                    return activeTestId;
                }                
            }
            return -1;
        }

        /// <summary>
        /// If we find a childId in our tree, start adding the vars and values to the requiredTerms
        /// otherwise, just go on and keep searching.
        /// </summary>
        /// <param name="childId"></param>
        /// <param name="pVar"></param>
        /// <param name="requiredTerms"></param>
        /// <returns></returns>
        static private bool mRecursiveSearchForChildsRequiredPermutationTerms(int childId, MapVariable pVar, List<PermutationTerm> requiredTerms)
        {
            // Every value is validated before use. An invalid one throws FormatException with its
            // description, which the caller prefixes with the parentid.
            foreach (MapValue value in pVar.MapValues)
            {
                if (!value.IsValid())
                {
                    throw new FormatException(value.GetInvalidStateDescription());
                }
                // The term for this level is added only after a nested search succeeds. Rate=R2
                // containing Mode=M1 with childid 12 gives [(Mode,M1), (Rate,R2)].
                PermutationTerm term = new PermutationTerm(pVar.Name, value.Name);


                bool foundMatchInCurrentVar;
                if (value.ChildTestId == null)
                {
                    foundMatchInCurrentVar = mRecursiveSearchForChildsRequiredPermutationTerms(childId, value.EmbeddedMapVariable, requiredTerms);
                }
                else
                {
                    // This is a string comparison, so "012" does not match 12. The other searches
                    // use int.Parse and would match it.
                    foundMatchInCurrentVar = value.ChildTestId == childId.ToString();
                }

                if (foundMatchInCurrentVar)
                {
                    requiredTerms.Add(term);
                    return true;
                }
            }

            return false;
        }

    }
}
