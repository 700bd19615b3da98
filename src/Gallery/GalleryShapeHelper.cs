/*
 * Turns shape source files into text strings. A Viewbox XAML file yields its path data, and an
 * image file yields its bytes in base64. For SVG-converted XAML, GetSvgXamlShapeInfo takes
 * geometries from GetXamlDrawingGroupsGeometries, which finds the svg root and its Drawing child,
 * then calls GetGroupGeometry for each DrawingGroup under it. GetGroupGeometry recurses into
 * nested groups and reads leaf GeometryDrawing nodes through GetGeometryOfGeometryDrawing. The
 * results are unioned and written out as path figures. Failures return null or empty data in some
 * methods and throw in others.
 */
using System;
using System.Xml;
using System.Windows.Media;
using System.IO;
using System.Collections.Generic;

namespace Common.Gallery
{
    public class GalleryShapeHelper
    {
        public static string GetMetroStudioXamlShapeInfo(string filename)
        {
            XmlDocument xmlXaml = new XmlDocument();
            // With no resolver, Load does not fetch external resources that the file refers to.
            xmlXaml.XmlResolver = null;
            try {
                xmlXaml.Load(filename);
                // The element indexers take the first child element of each name, so a file not
                // shaped as Viewbox, GeometryGroup, Path with a Data attribute throws here and the
                // catch returns null.
                return xmlXaml["Viewbox"]["GeometryGroup"]["Path"].Attributes["Data"].InnerText.Trim();
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and returns it as base64; any read failure is replaced
        /// by a generic exception naming the file.
        /// </summary>
        public static string GetImageShapeInfo(string filename) {
            string jpgInBase64 = null;
            FileStream f = null;
            try {
                f = new FileStream(filename, FileMode.Open, FileAccess.Read);
                byte[] buffer=null;
                BinaryReader br = new BinaryReader(f);
                buffer = br.ReadBytes((int)f.Length);
                // Base64 turns each 3 bytes into 4 characters, so a 300-byte file gives a
                // 400-character string.
                jpgInBase64 = Convert.ToBase64String(buffer);
                br.Close();
                f.Close();
            } catch (Exception) {
                // f is still null if the FileStream constructor threw, so it is only closed once
                // it was opened.
                if (f != null)
                    f.Close();
                throw new Exception("convert image file to text failed, file : "+ filename);
            }

            return jpgInBase64;
        }


        /// <summary>
        /// The first geometry is flattened into line segments within the tolerance, and each later
        /// one is unioned into it. With no geometries the result stays null and an empty string is
        /// returned.
        /// </summary>
        public static string GetSvgXamlShapeInfo(XmlDocument xmlXaml)
        {
            string shapeData;
            PathGeometry accumulatedGeometry = null;
            List<Geometry> geometryGroup = GetXamlDrawingGroupsGeometries(xmlXaml);
            foreach (Geometry geo in geometryGroup) {
                if (accumulatedGeometry == null) {
                    accumulatedGeometry = geo.GetFlattenedPathGeometry(Consts.ToleranceOfSvg2Xaml, ToleranceType.Absolute) as PathGeometry;
                    continue;
                }
                accumulatedGeometry = Geometry.Combine(accumulatedGeometry, geo, GeometryCombineMode.Union, null, Consts.ToleranceOfSvg2Xaml, ToleranceType.Absolute) as PathGeometry;
            }

            if (accumulatedGeometry != null) {
                // Figures.ToString gives path markup text for the combined figures.
                shapeData = accumulatedGeometry.Figures.ToString();
            } else {
                shapeData = "";
            }
            return shapeData;
        }


        /// <summary>
        /// Names are compared after ToUpper, so case does not matter. Only direct children of the
        /// document are searched for svg, and only the first Drawing under it is used. If either is
        /// missing, this throws instead of returning an empty list.
        /// </summary>
        public static List<Geometry> GetXamlDrawingGroupsGeometries(XmlDocument xmlXaml)
        {
            List<Geometry> geometries = new List<Geometry>();
            XmlNode svg = null;
            XmlNode drawingGroupNode = null;
            foreach(object node in xmlXaml.ChildNodes) {
                if (node is XmlNode && ((XmlNode)node).Name.ToUpper().Equals("SVG")) {
                    svg = (XmlNode)node;
                    break;
                }
            }
            if (svg == null) {
                throw new Exception("Not found Svg node");
            }

            foreach (object node in svg.ChildNodes) {
                if (node is XmlNode && ((XmlNode)node).Name.ToUpper().Equals("DRAWING")) {
                    drawingGroupNode=(XmlNode)node;
                    break;
                }
            }
            if (drawingGroupNode == null) {
                throw new Exception("Not found DrawGroup node");
            }

            foreach(object drawingNode in drawingGroupNode.ChildNodes) {
                if (drawingNode is XmlNode && ((XmlNode)drawingNode).Name.ToUpper().Equals("DRAWINGGROUP")) {
                    Geometry geo = GetGroupGeometry((XmlNode)drawingNode);
                    if (geo != null) {
                        geometries.Add(geo);
                    }
                }
            }
            return geometries;
        }


        /// <summary>
        /// Returns null for a null node, or for a group with no usable children and no Transform
        /// attribute.
        /// </summary>
        public static Geometry GetGroupGeometry(XmlNode groupNode)
        {
            string transformString;
            List<Geometry> geos;
            Geometry lastGeometry;
            PathGeometry pathGeometry;
            if (groupNode == null)
                return null;
            try {
                // A missing attribute makes the indexer return null, so InnerText throws and the
                // catch records that there is no transform.
                transformString = groupNode.Attributes["Transform"].InnerText;
            } catch (Exception) {
                transformString = null;
            }
            geos = new List<Geometry>();
            pathGeometry = new PathGeometry();
            foreach(object node in groupNode.ChildNodes) {
                if (!(node is XmlNode))
                    continue;
                if (((XmlNode)node).Name.ToUpper().Equals("DRAWINGGROUP")) {
                    Geometry geo = GetGroupGeometry((XmlNode)node);
                    if (geo != null) {
                        geos.Add(geo);
                    }
                    continue;
                }
                if (!((XmlNode)node).Name.ToUpper().Equals("GEOMETRYDRAWING"))
                    continue;
                Geometry geometry = GetGeometryOfGeometryDrawing((XmlNode)node);
                if (geometry != null) {
                    geos.Add(geometry);
                }
            }
            // With a transform, the child geometries go into one PathGeometry without a union, so
            // the transform applies to all of them; a group with no children then gives an empty
            // PathGeometry rather than null. Without a transform, the children are unioned in
            // order, and a single child is returned unchanged.
            if (transformString != null) {
                foreach(Geometry geometry in geos) {
                    pathGeometry.AddGeometry(geometry);
                }
                pathGeometry.Transform = Transform.Parse(transformString);
                lastGeometry = pathGeometry;
            } else {
                lastGeometry = null;
                foreach (Geometry geometry in geos) {
                    lastGeometry = (lastGeometry != null) ? Geometry.Combine(lastGeometry, geometry, GeometryCombineMode.Union, null, Consts.ToleranceOfSvg2Xaml, ToleranceType.Absolute) : geometry;
                }
            }
            return lastGeometry;
        }

        /// <summary>
        /// A Geometry attribute is preferred and parsed as path markup. Otherwise StreamGeometry
        /// nodes under the GeometryDrawing.Geometry property element are used. Any parse failure,
        /// or a StreamGeometry without Data, makes the whole drawing return null.
        /// </summary>
        public static Geometry GetGeometryOfGeometryDrawing(XmlNode geometryDrawingNode)
        {
            string geometryString;
            Geometry child;
            string transformString;
            PathGeometry pathGeometry;
            if (geometryDrawingNode == null)
                return null;
            try {
                geometryString = geometryDrawingNode.Attributes["Geometry"].InnerText;
            } catch (Exception) {
                geometryString = null;
            }
            child = null;

            try {
                if (geometryString != null) {
                    child = Geometry.Parse(geometryString);
                    return child;
                } else {
                    foreach (object node in geometryDrawingNode.ChildNodes) {
                        if (!(node is XmlNode))
                            continue;
                        if (((XmlNode)node).Name.ToUpper().Equals("GEOMETRYDRAWING.GEOMETRY")) {
                            foreach (object pathnode in ((XmlNode)node).ChildNodes) {
                                if (!(pathnode is XmlNode))
                                    continue;
                                if (!((XmlNode)pathnode).Name.ToUpper().Equals("STREAMGEOMETRY"))
                                    continue;
                                // A StreamGeometry without a Transform attribute keeps its data
                                // untransformed.
                                transformString = ((XmlNode)pathnode).Attributes["Transform"]?.InnerText.Trim();
                                // If the Data attribute is missing, the indexer gives null and the
                                // exception is caught below, so the method returns null.
                                Geometry pathData = Geometry.Parse(((XmlNode)pathnode).Attributes["Data"].InnerText.Trim());
                                pathGeometry = new PathGeometry();
                                pathGeometry.AddGeometry(pathData);
                                if (transformString != null)
                                    pathGeometry.Transform = Transform.Parse(transformString);
                                // Each StreamGeometry found replaces child, so with two
                                // StreamGeometry nodes only the second is returned.
                                child = pathGeometry;
                            }
                        }
                    }
                }
            } catch (Exception) {
                return null;
            }
            return child;
        }
    }
}
