/*
 * Wraps a job held as an XmlDocument of nested Tool elements and lets it be checked and
 * replicated. One Tool whose Type is ReturnTool gathers the paths, which are its direct Tool
 * children, and a job is valid only with exactly one such tool. Properties rescan the document on
 * every access. Replication deep-copies the first path, renames duplicated tools and all images to
 * numbered names, and rewires the ReturnTool's connections to one input per path. It can then
 * rewrite image X and Y in document order, so path order and image order must agree.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;

namespace UICommon
{
    public class Job
    {
        /// <summary>
        /// Starts as an empty document. The second constructor replaces it with the caller's
        /// document, so all edits here act on that same object.
        /// </summary>
        private XmlDocument _jobXmlDoc = new XmlDocument();
        public XmlDocument JobXmlDoc { get { return _jobXmlDoc; } }
        
        //returns all "Tool" nodes.
        public XmlNodeList Tools { get { return GetTools(); } }

        //returns all "Image" nodes.
        public XmlNodeList Images { get { return GetImages(); } }

        //returns all "IO" nodes.
        public XmlNodeList IOs { get { return GetIOs(); } }

        /// <summary>
        /// Recounted on every read by scanning all Tool elements.
        /// </summary>
        public int PathCount { get { return GetPathCount(); } }

        public bool Valid { get { return IsJobValid(); } }
        public bool Replicatable { get { return CanReplicate(); } }

        public Job() { }

        public Job(XmlDocument jobDoc)
        {
            _jobXmlDoc = jobDoc;
        }


        /// <summary>
        /// GetElementsByTagName finds Tool elements at any depth, in document order, so nested
        /// tools are included.
        /// </summary>
        private XmlNodeList GetTools()
        {
            return JobXmlDoc.GetElementsByTagName("Tool");
        }

        private XmlNodeList GetImages()
        {
            return JobXmlDoc.GetElementsByTagName("Image");
        }

        private XmlNodeList GetIOs()
        {
            return JobXmlDoc.GetElementsByTagName("IO");
        }

        private int GetPathCount()
        {
            int pathCount = 0;
            // With no ReturnTool this is null, and since every Tool in the document has a parent,
            // the count comes out 0.
            XmlNode returnTool = GetReturnTool();
            foreach (XmlNode t in Tools)
            {
                // Only direct children of the ReturnTool count as paths; tools nested further
                // inside a path do not.
                if (t.ParentNode == returnTool)
                {
                    pathCount++;
                }
            }
            return pathCount;
        }

        private XmlNode GetReturnTool()
        {
            XmlNode returnTool = null;
            foreach (XmlNode t in Tools)
            {
                // Every Tool needs a Type attribute: GetNamedItem returns null when it is absent,
                // and reading Value then throws.
                if (t.Attributes.GetNamedItem("Type").Value.ToString() == "ReturnTool")
                {
                    returnTool = t;
                    break;
                }
            }
            return returnTool;
        }

        private bool IsJobValid()
        {
            bool valid = false;

            int returnTools = 0;
            foreach (XmlNode t in Tools)
            {
                if (t.Attributes.GetNamedItem("Type").Value.ToString() == "ReturnTool")
                    returnTools++;
            }
            // Zero ReturnTools, or more than one, makes the job invalid.
            if (returnTools == 1)
                valid = true;

            return valid;
        }

        private bool CanReplicate()
        {
            bool replicable = false;

            //must be a valid job.
            if (!IsJobValid())
                return false;

            XmlNode returnTool = GetReturnTool();
            int pathCount = 0;
            foreach (XmlNode t in Tools)
            {
                if (t.ParentNode == returnTool)
                {
                    pathCount++;
                }
            }
            // Replication also needs at least one path under the ReturnTool.
            if (pathCount != 0)
                replicable = true;

            return replicable;

            
        }

        public XmlNode GetPath(int index)
        {
            XmlNode path = null;
            // Indexes are 1-based: with 3 paths, index 2 gives the second direct child of the
            // ReturnTool and index 4 gives null. Index 0 passes this check but matches nothing,
            // because pathIndex is raised before it is compared.
            if (index < 0 || index > PathCount)
                return path;
            XmlNode returnTool = GetReturnTool();
            int pathIndex = 0;
            foreach (XmlNode t in Tools)
            {
                if (t.ParentNode == returnTool)
                {
                    pathIndex++;
                    if (pathIndex == index)
                    {
                        path = t;
                    }
                }
            }
            return path;
        }

        //the job should only be replicated along 1 primary axis at a time.
        //should be evenly spaced
        public void Replicate(int pathCount)
        {
            // Returns without changes when there is not exactly one ReturnTool or it has no path.
            if (!Replicatable)
                return;

            XmlNode returnTool = GetReturnTool();
            XmlNode firstPath = GetPath(1);
            // Cloned once before the loop, so every copy comes from the original first path even
            // as appended copies join the Tools list.
            firstPath = firstPath.CloneNode(true);
            // Adds pathCount - 1 copies, so a job with one path and pathCount 3 ends with three
            // paths. A pathCount of 1 or less adds none but still renames and reconnects.
            for (int i = 1; i < pathCount; ++i)
            {
                XmlNode importNode = firstPath.CloneNode(true);
                XmlNode newPath = JobXmlDoc.ImportNode(importNode, true);
                returnTool.AppendChild(newPath);
            }
            // Renaming runs first so each copied path has its own Name before ReconnectTools
            // copies those names into the Source attributes.
            RenameTools();
            ReconnectTools(pathCount);
            
        }

        public void Replicate(List<List<ImageLocation>> pathSet)
        {
            // There is one inner list per path, and its coordinates are written over the images in
            // document order after replication.
            int pathCount = pathSet.Count;
            Replicate(pathCount);
            UpdateImageLocations(pathSet);
        }

        //expects a list of diplacements, one per path, that would apply to images on that path
        public void ReplicateUsingRelativeOffset(List<Point2D> listOfOffsets)
        {
            int pathCount = listOfOffsets.Count;

            Replicate(pathCount);
            // Read back after replication, so each new path starts with copies of the first path's
            // coordinates. For example, an image at (10, 20) with offsets (0, 0) and (50, 0) ends
            // at (10, 20) on path 1 and (60, 20) on path 2.
            List<List<ImageLocation>> locations = GetImageLocations(JobXmlDoc);
            OffsetImageLocations(ref locations, listOfOffsets);
            UpdateImageLocations(locations);
        }
        

        //connects multiple paths into the return tool.
        private void ReconnectTools(int pathCount)
        {
            XmlNode returnTool = GetReturnTool();
            XmlNodeList connectionNodes = returnTool.SelectNodes("ConnectionList/Connection");

            // Clones the first existing Connection until there is one per path, so at least one
            // Connection must exist. A list already longer than pathCount is left as is.
            while (connectionNodes.Count < pathCount)
            {
                XmlNode newChild = connectionNodes[0].Clone();
                newChild = JobXmlDoc.ImportNode(newChild, true);
                returnTool.SelectNodes("ConnectionList")[0].AppendChild(newChild);
                connectionNodes = returnTool.SelectNodes("ConnectionList/Connection");
            }
            (returnTool.SelectNodes("ParameterList/Parameter[@Name='Input Count']")[0] as XmlElement).Attributes.GetNamedItem("Value").Value = connectionNodes.Count.ToString();

            //connect it up
            int count = 0;
            // Re-selected after the additions and after Input Count was set to the connection
            // total. The k-th path in document order, counting from 0, is then named into
            // connection k as Input_k, with Source set to its tool Name.
            connectionNodes = returnTool.SelectNodes("ConnectionList/Connection");
            foreach (XmlNode toolNode in Tools)
            {
                XmlNode parent = toolNode.ParentNode;
                String name = toolNode.Attributes.GetNamedItem("Name").Value.ToString();
                if (parent == returnTool)
                {
                    XmlNode currentConnection = connectionNodes[count];
                    // The node list indexer returns null past its end, so paths beyond the
                    // connection count are left unwired. A Connection lacking Name or Source
                    // likewise stops the wiring.
                    if (currentConnection == null)
                        return;
                    XmlNode namedItem = currentConnection.Attributes.GetNamedItem("Name");
                    XmlNode sourceItem = currentConnection.Attributes.GetNamedItem("Source");
                    if (namedItem == null)
                        break;
                    if (sourceItem == null)
                        return;
                    currentConnection.Attributes.GetNamedItem("Name").Value = "Input_" + count;
                    currentConnection.Attributes.GetNamedItem("Source").Value = name;
                    count++;
                }
            }


        }

        //for some reason, sometimes tools copy the old tools unique name and overwrite.
        //eventually the concept that tools can have similar names may need revision, but for now.. a hack!
        private void RenameTools()
        {
            //for each tool set a counter dictionary. tool_0 will reflect the path. start there.
            Dictionary<string, int> toolCounter = new Dictionary<string, int>();

            // The first pass counts tools per Type across the whole document.
            foreach (XmlNode toolNode in Tools)
            {
              
                String name = toolNode.Attributes.GetNamedItem("Name").Value.ToString();
                String type = toolNode.Attributes.GetNamedItem("Type").Value.ToString();

                int value = 0;
                if (toolCounter.TryGetValue(type, out value))
                {
                    toolCounter[type]++;
                }
                else
                {
                    toolCounter[type] = 1;
                }



            }

            foreach (KeyValuePair<string, int> kvp in toolCounter)
            {
                string type = kvp.Key;
                // Only types seen more than once are renamed. Each such tool keeps its name up to
                // the first underscore and gets a running suffix in document order, so two tools
                // named Edge_3 become Edge_0 and Edge_1, and Mark becomes Mark_0.
                if (kvp.Value > 1)
                {
                    int count = 0;
                    foreach (XmlNode toolNode in Tools)
                    {
                        string name = toolNode.Attributes.GetNamedItem("Name").Value.ToString();
                        string toolType = toolNode.Attributes.GetNamedItem("Type").Value.ToString();
                        string parsedName = name;
                        if (toolType == type)
                        {
                            int index = parsedName.IndexOf('_');
                            if (parsedName.IndexOf('_') != (-1))
                            {
                                parsedName = parsedName.Remove(index);
                            }
                            parsedName = parsedName + "_" + count++;
                            // RenameTool also points the parent's matching connection at the new
                            // name.
                            RenameTool(toolNode, parsedName);
                        }
                    }
                }
            }
            int imageCount = Images.Count;
            int i = 0;
                
            // All images are renumbered Image_0, Image_1 and so on in document order. The first
            // Connection under each image's parent gets the matching Output_i, so every Image
            // parent must have a ConnectionList/Connection.
            foreach(XmlNode imageNode in Images)
            {
                imageNode.Attributes.GetNamedItem("Name").Value = "Image_" + i;
                imageNode.ParentNode.SelectNodes("ConnectionList/Connection")[0].Attributes.GetNamedItem("Output").Value = "Output_" + i;
                i++;
            }
        }

        //rename the tool and also adjust the connections that are requesting output.
        private void RenameTool(XmlNode tool, string name)
        {
            string oldName = tool.Attributes.GetNamedItem("Name").Value.ToString();
            tool.Attributes.GetNamedItem("Name").Value = name;
            XmlNode parent = tool.ParentNode;
            // Only a parent element named Tool holds connections to update, and only the first
            // connection whose Source equals the old name is changed.
            if (parent.Name == "Tool")
            {
               
                XmlNodeList connections = parent.SelectNodes("ConnectionList/Connection");
                foreach (XmlNode connection in connections)
                {
                    if (connection.Attributes.GetNamedItem("Source").Value == oldName)
                    {
                        connection.Attributes.GetNamedItem("Source").Value = name;
                        //should be a single item nodelist.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Puts all the node paths into a list of nodes for each instance.
        /// </summary>
        /// <param name="jobDoc"></param>
        /// <returns></returns>
        public static List<XmlNode> GetListOfPathNodes(XmlDocument jobDoc)
        {
            // A null document yields an empty list. Otherwise the paths are the direct Tool
            // children of the ReturnTool, in document order.
            List<XmlNode> listOfPathNodes = new List<XmlNode>();
            if (jobDoc == null)
                return listOfPathNodes;
            XmlNode returnTool = XMLUtilities.GetSingleNodeByTypeAttributeAndAttributeValue(jobDoc, "Tool", "Type", "ReturnTool");
            XmlNodeList outputConnections = returnTool.SelectNodes("ConnectionList/Connection");

            XmlNodeList toolList = jobDoc.GetElementsByTagName("Tool");
            foreach (XmlNode toolNode in toolList)
            {
                XmlNode parent = toolNode.ParentNode;
                String name = toolNode.Attributes.GetNamedItem("Name").Value.ToString();
                if (parent == returnTool)
                {
                    listOfPathNodes.Add( toolNode );
                }
            }

            return listOfPathNodes;
        }

        //it is based on the idea that the X,Y,and N storable data is only stored on on Image node.
        //for now, every tool/node has a branch to the return tool only.
        public static List<List<ImageLocation>> GetImageLocations(XmlDocument jobDoc)
        {
            List<List<ImageLocation>> imageLocations = new List<List<ImageLocation>>();

            if (jobDoc == null)
                return imageLocations;

            List<XmlNode> pathsToDate = GetListOfPathNodes(jobDoc);
            foreach (XmlNode pathNode in pathsToDate)
            {
                // Collects every Image under this path at any depth, in document order.
                XmlNodeList imageList = ((XmlElement)pathNode).GetElementsByTagName("Image");
                List<ImageLocation> currentPathLocations = new List<ImageLocation>();
                foreach (XmlNode imageNode in imageList)
                {
                    // The invariant culture keeps the decimal point independent of the machine's
                    // locale, matching how UpdateImageLocations writes X and Y.
                    double x = double.Parse(imageNode.Attributes.GetNamedItem("X").Value, CultureInfo.InvariantCulture);
                    double y = double.Parse(imageNode.Attributes.GetNamedItem("Y").Value, CultureInfo.InvariantCulture);
                    // N comes from the Value of the first IO element under the image's parent
                    // element.
                    int num = int.Parse(((XmlElement)imageNode.ParentNode).GetElementsByTagName("IO")[0].Attributes.GetNamedItem("Value").Value); 
                    currentPathLocations.Add(new ImageLocation(x, y, num));
                }
                imageLocations.Add(currentPathLocations);
            }


            return imageLocations;
        }
        public void OffsetImageLocations(ref List<List<ImageLocation>> imageLocations, List<Point2D> pathOffsets)
        {
            int pathOffsetIndex = 0;
            foreach (List<ImageLocation> pathList in imageLocations)
            {
                // Offsets are matched to paths by position, so the list needs at least one entry
                // per path.
                Point2D offSet = pathOffsets[pathOffsetIndex];
                for (int j = 0; j < pathList.Count; j++)
                {
                    pathList[j].X += offSet.X;
                    pathList[j].Y += offSet.Y;
                }
                pathOffsetIndex++;
            }
        }
        /// <summary>
        /// Flattens the per-path lists and writes them over all Image elements in document order,
        /// so the total number of locations must not exceed the number of images.
        /// </summary>
        private void UpdateImageLocations(List<List<ImageLocation>> imageLocations)
        {
            int counter = 0;
            XmlNodeList imageNodes = JobXmlDoc.GetElementsByTagName("Image");
            foreach (List<ImageLocation> currentPath in imageLocations)
            {
                int count = currentPath.Count;
                foreach (ImageLocation val in currentPath)
                {
                    Images[counter].Attributes.GetNamedItem("X").Value = val.X.ToString(CultureInfo.InvariantCulture);
                    Images[counter].Attributes.GetNamedItem("Y").Value = val.Y.ToString(CultureInfo.InvariantCulture);
                    counter++;
                }
            }
             
        }
        private void UpdateImageLocations(XmlNode path, List<Pair<double, double>> coords)
        {

            XmlDocument temp = new XmlDocument();
            XmlNode newPath = temp.ImportNode(path, true);
            temp.AppendChild(newPath);
            XmlNodeList images = temp.GetElementsByTagName("Image");


            int i = 0;
            foreach (XmlNode node in images)
            {

                node.Attributes.GetNamedItem("X").Value = coords[i].First.ToString();
                node.Attributes.GetNamedItem("Y").Value = coords[i].Second.ToString();
                i++;
            }
        }

    }
}
