/*
 * Extension helpers for LINQ to XML trees that describe folders and files. The lookups find
 * children or attributes by local name, optionally ignoring case, and the OrDummy variants return
 * a detached empty node instead of null. GetElementFolderPath walks up the parent links to build a
 * relative path from 'name' attributes or tag names. folderSort rebuilds a 'dir' element
 * recursively, ordering its 'file' and 'dir' children with comparisons that SortFactory makes from
 * a text sort mode, and puts the files before or after the subfolders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

namespace weldeRel.Ext
{
    public static class XElementExt
    {
        public static string LowerCaseTags(string xml)
        {
            return Regex.Replace(xml, @"<[^<>]+>",
                               m => m.Value.ToLower(),
                               RegexOptions.Singleline | RegexOptions.Multiline);
        }

        public static string GetElementValueByName(this XElement parentElement, string elementName)
        {
            XElement target = GetElementByName(parentElement, elementName);
            return target.Value;
        }

        /// <summary>
        /// Matches direct children on local name only, so namespaces are ignored and case must
        /// match exactly. First returns the earliest match in document order and throws
        /// InvalidOperationException when there is none, which also makes GetElementValueByName
        /// throw.
        /// </summary>
        public static XElement GetElementByName(this XElement parentElement, string elementName)
        {
            var target = (from e in parentElement.Elements()
                          where e.Name.LocalName == elementName
                          select e).First();

            return target;
        }


        /// <summary>
        /// Copies the element into a new XmlDocument through a reader and returns the document
        /// itself, an XmlNode whose root is that copy. The reader is disposed once loading
        /// finishes.
        /// </summary>
        public static XmlNode GetXmlNode(this XElement element)
        {
            using (XmlReader xr = element.CreateReader())
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(xr);
                return xd;
            }
        }

        /// <summary>
        /// Recurses up to the root, whose own name is never included because an element without a
        /// parent yields an empty string. An element that has any attributes contributes its 'name'
        /// attribute, or empty if it has none; an element without attributes contributes its tag
        /// name. For &lt;root&gt;&lt;dir name="a"&gt;&lt;sub/&gt;&lt;/dir&gt;&lt;/root&gt;, sub
        /// gives Path.Combine(Path.Combine("", "a"), "sub"), which is a\sub on Windows.
        /// </summary>
        public static string GetElementFolderPath(this XElement el)
        {
            if (el.Parent != null)
            {

                if (el.HasAttributes)
                {
                    return Path.Combine(GetElementFolderPath(el.Parent), GetFolderName(el)); ;
                }
                else
                {
                    return Path.Combine(GetElementFolderPath(el.Parent), el.Name.LocalName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns empty rather than null when there is no 'name' attribute, so Path.Combine in
        /// GetElementFolderPath never receives null for this part.
        /// </summary>
        public static string GetFolderName(this XElement el)
        {
            XAttribute nameAttribute = el.Attribute("name");
            if (nameAttribute != null)
            {
                return nameAttribute.Value;
            }

            return string.Empty;
        }


        /// <summary>
        /// Builds and returns a new element instead of reordering in place, and sorts only direct
        /// 'dir' and 'file' children. The first level of folders uses folderSort, but every nested
        /// level uses subFolderSort, because the recursive call passes it in both folder positions.
        /// </summary>
        public static XElement folderSort(this XElement folder, bool filesOnTop, string folderSort, string subFolderSort, string fileSort)
        {

            List<XElement> newFolders = new List<XElement>();
            List<XElement> folders = new List<XElement>(folder.Elements("dir"));
            List<XElement> files = new List<XElement>(folder.Elements("file"));

            files.Sort(SortFactory(fileSort));
            folders.Sort(SortFactory(folderSort));


            folders.ForEach(c => newFolders.Add(c.folderSort(filesOnTop, subFolderSort, subFolderSort, fileSort)));

            // The copy keeps only the 'name' attribute and the 'path' child, and any other
            // attributes or children are dropped. XElement ignores null content, so either of
            // these may be missing without error.
            XElement result = new XElement(folder.Name, new object[] { folder.Attribute("name"), folder.Element("path") });


            if (filesOnTop)
            {
                // These file elements still belong to the source tree, so Add attaches clones and
                // the source stays unchanged.
                files.ForEach(result.Add);
            }
            // Subfolders always sit between the two optional file placements, so filesOnTop
            // decides only whether files come before or after them.
            newFolders.ForEach(result.Add);
            if (!filesOnTop)
            {
                files.ForEach(result.Add);
            }

            return result;		
        }



        /// <summary>
        /// Creates the comparison for the given sort order.
        /// </summary>
        /// <param name="sortFunc">Years Descending|File Name Descending|Descending|Modified Date Ascending|Modified Date Descending; anything else sorts by name ascending</param>
        /// <returns></returns>
        static Comparison<XElement> SortFactory(string  sortFunc)
        {
            // The mode is matched ignoring case and surrounding spaces, and a null mode throws
            // NullReferenceException here. The comparisons read the 'name' attribute, so an
            // element without one throws when it is compared by name.
            sortFunc = sortFunc.Trim().ToLower();
            switch (sortFunc)
            {
                case "years descending":
                    // A folder that DirectoryExt.IsYearFolder accepts gets a weight of -2, which
                    // is added to the name comparison and pulls year folders toward the front. For
                    // example, if first is a year folder and second is not, ret1 = -2 - 0 = -2.
                    // When both are year folders the weights cancel and the names are compared in
                    // reverse, so later years come first. When neither is, the names sort
                    // ascending.
                    return (first, second) => 
                                                {
                                                    int firstFirst = 0;
                                                    int firstSecond = 0;
                                                    string f1 = first.Attribute("name").Value;
                                                    string s1 = second.Attribute("name").Value;
                                                    if (f1 == s1)
                                                    {
                                                        return 0;
                                                    }
                                                    if (DirectoryExt.IsYearFolder(f1))
                                                    {
                                                        firstFirst = -2;
                                                    }
                                                    if (DirectoryExt.IsYearFolder(s1))
                                                    {
                                                        firstSecond = -2;
                                                    }
                                                    int ret1 = firstFirst - firstSecond;


                                                    int ret2 = 0;
                                                    if (firstFirst != 0 && firstSecond != 0) //both are year folders
                                                    {
                                                        ret2 = s1.CompareTo(f1);
                                                    }
                                                    else
                                                    {
                                                        ret2 = f1.CompareTo(s1);
                                                    }
                                                    return ret1 + ret2;
                                                };
                
                case "file name descending":
                case "descending":
                    // Both 'file name descending' and plain 'descending' swap the arguments of the
                    // name comparison.
                    return (first, second) =>  second.Attribute("name").Value.CompareTo(first.Attribute("name").Value);
                
                case "modified date descending":
                    return (first, second) =>
                                            {
                                                // Dates are parsed as long integers from a 'date'
                                                // child. Once first has one, second needs one as
                                                // well, or .Value on the null result throws; text
                                                // that is not a number makes long.Parse throw
                                                // FormatException.
                                                XElement fdate = first.Element("date");
                                                if (fdate != null)
                                                {
                                                    long secondDate = long.Parse(second.Element("date").Value);
                                                    long firstDate = long.Parse(fdate.Value);
                                                    if (secondDate == firstDate)
                                                    {
                                                        return 0;
                                                    }
                                                    else 
                                                        if (firstDate < secondDate)
                                                        {
                                                            return 1;
                                                        }
                                                        else
                                                        {
                                                            return -1;
                                                        }
                                                }
                                                else
                                                {
                                                    return second.Attribute("name").Value.CompareTo(first.Attribute("name").Value);
                                                }
                                            };
                
                case "modified date ascending":
                    return (first, second) =>
                                            {
                                                XElement fdate = first.Element("date");
                                                if (fdate != null)
                                                {
                                                    long secondDate = long.Parse(second.Element("date").Value);
                                                    long firstDate = long.Parse(fdate.Value);
                                                    if (secondDate == firstDate)
                                                    {
                                                        return 0;
                                                    }
                                                    else 
                                                        if (firstDate > secondDate)
                                                        {
                                                            return 1;
                                                        }
                                                        else
                                                        {
                                                            return -1;
                                                        }
                                                }
                                                else
                                                {
                                                    return second.Attribute("name").Value.CompareTo(first.Attribute("name").Value);
                                                }
                                            };
                
                default:
                    // Any unrecognised mode sorts by name ascending.
                    return (first, second) => first.Attribute("name").Value.CompareTo(second.Attribute("name").Value);
            }
        }

        /// <summary>
        /// With ignoreCase, returns the first child whose local name matches once both sides are
        /// lowercased, ignoring namespace. Otherwise XElement.Element needs the full XName,
        /// including its namespace. Both paths return null when nothing matches.
        /// </summary>
        public static XElement ElementExt(this XElement parentElement, XName name, bool ignoreCase)
        {

            if (ignoreCase)
            {
                string lowerName = name.LocalName.ToLower();
                foreach (XElement el in parentElement.Elements())
                {

                    if (el.Name.LocalName.ToLower() == lowerName)
                    {
                        return el;
                    }
                }
            }
            else
            {
                return parentElement.Element(name);
            }
            return null;
        }


        /// <summary>
        /// Never returns null. When no child matches, it returns a new element with the requested
        /// name and an empty value; this element is not added to the parent, so callers can read
        /// Value directly and changes to the dummy do not reach the tree.
        /// </summary>
        public static XElement ElementOrDummy(this XElement parentElement, XName name, bool ignoreCase)
        {
            XElement el = null;
            if (ignoreCase)
            {
                string lowerName = name.LocalName.ToLower();
                foreach (XElement el1 in parentElement.Elements())
                {
                    if (el1.Name.LocalName.ToLower() == lowerName)
                    {
                        el = el1;
                        break;
                    }
                }

            }
            else
            {
                el = parentElement.Element(name);
            }
            
            if (el == null)
            {
                el = new XElement(name, string.Empty);
            }

            return el;
        }

        public static XElement ElementOrDummy(this XElement parentElement, XName name)
        {
            return ElementOrDummy(parentElement, name, false);
        }

        /// <summary>
        /// Works like ElementExt but for attributes: local names are compared in lowercase, and it
        /// returns null when nothing matches.
        /// </summary>
        public static XAttribute AttributeEx(this XElement parentElement, XName name, bool ignoreCase)
        {

            if (ignoreCase)
            {
                string lowerName = name.LocalName.ToLower();
                foreach (XAttribute at in parentElement.Attributes())
                {

                    if (at.Name.LocalName.ToLower() == lowerName)
                    {
                        return at;
                    }
                }
            }
            else
            {
                return parentElement.Attribute(name);
            }
            return null;
        }


        /// <summary>
        /// A missing attribute yields a new detached attribute with an empty value, so reading
        /// Value never needs a null check.
        /// </summary>
        public static XAttribute AttributeOrDummy(this XElement parentElement, XName name, bool ignoreCase)
        {
            XAttribute al = AttributeEx(parentElement, name, ignoreCase);
            if (al == null)
            {
                return new XAttribute(name, string.Empty);
            } 
            return al;
        }

        public static XAttribute AttributeOrDummy(this XElement parentElement, XName name)
        {
            return AttributeOrDummy(parentElement, name, false);
        }

        /// <summary>
        /// Counts direct child elements only, not descendants or text nodes.
        /// </summary>
        public static int ElementCount(this XElement parentElement)
        {
            return new List<XElement>(parentElement.Elements()).Count;
        }

    }
}
