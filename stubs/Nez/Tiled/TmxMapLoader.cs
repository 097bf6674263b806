// Stand-in for Nez (no registry serves it): reads Tiled's XML .tmx maps (and .tsx tilesets) with CSV tile data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Nez.Tiled
{
    public static class TmxMapLoader
    {
        // Tiled keeps flip and rotation flags in the top four bits of a gid.
        const uint GidMask = 0x0FFFFFFF;

        public static TmxMap Load(string tmxFilePath)
        {
            var root = XDocument.Load(tmxFilePath).Root;
            var directory = Path.GetDirectoryName(Path.GetFullPath(tmxFilePath));
            var map = new TmxMap
            {
                Width = ReadInt(root, "width"),
                Height = ReadInt(root, "height"),
                TileWidth = ReadInt(root, "tilewidth"),
                TileHeight = ReadInt(root, "tileheight"),
                Properties = ReadProperties(root)
            };

            foreach (var element in root.Elements("tileset"))
                map.Tilesets.Add(ReadTileset(element, directory));

            // Only tile layers and object groups are kept here, and image layers and group layers
            // are skipped, whereas Nez's loader reads those as well.
            foreach (var element in root.Elements())
            {
                if (element.Name == "layer")
                {
                    var layer = ReadLayer(element, map);
                    map.Layers.Add(layer);
                    map.TileLayers.Add(layer);
                }
                else if (element.Name == "objectgroup")
                {
                    var group = ReadObjectGroup(element);
                    map.Layers.Add(group);
                    map.ObjectGroups.Add(group);
                }
            }
            return map;
        }

        static TmxTileset ReadTileset(XElement element, string directory)
        {
            var firstGid = ReadInt(element, "firstgid");
            var source = (string)element.Attribute("source");
            if (source != null)
            {
                // an external .tsx file: the same <tileset> element, with paths relative to it
                var tsxPath = Path.Combine(directory, source);
                element = XDocument.Load(tsxPath).Root;
                directory = Path.GetDirectoryName(Path.GetFullPath(tsxPath));
            }

            var image = element.Element("image");
            var tileset = new TmxTileset
            {
                Name = (string)element.Attribute("name") ?? "",
                FirstGid = firstGid,
                TileWidth = ReadInt(element, "tilewidth"),
                TileHeight = ReadInt(element, "tileheight"),
                Columns = ReadInt(element, "columns"),
                Margin = ReadInt(element, "margin"),
                Spacing = ReadInt(element, "spacing"),
                ImagePath = image != null ? Path.GetFullPath(Path.Combine(directory, (string)image.Attribute("source"))) : null
            };

            foreach (var tileElement in element.Elements("tile"))
            {
                var tile = new TmxTilesetTile
                {
                    Id = ReadInt(tileElement, "id"),
                    Properties = ReadProperties(tileElement)
                };
                tileset.Tiles[tile.Id] = tile;
            }
            return tileset;
        }

        static TmxLayer ReadLayer(XElement element, TmxMap map)
        {
            var layer = new TmxLayer
            {
                Name = (string)element.Attribute("name") ?? "",
                Map = map,
                Width = ReadInt(element, "width"),
                Height = ReadInt(element, "height"),
                Visible = ReadInt(element, "visible", 1) != 0,
                Opacity = ReadFloat(element, "opacity", 1f),
                Properties = ReadProperties(element)
            };
            layer.Tiles = new TmxLayerTile[layer.Width * layer.Height];

            var data = element.Element("data");
            var encoding = (string)data.Attribute("encoding");
            // Only CSV layer data is read, and any other encoding throws; Nez's loader also reads
            // base64 data, plain or compressed with gzip or zlib.
            if (encoding != "csv")
                throw new NotSupportedException($"Layer \"{layer.Name}\": only CSV tile data is read (encoding=\"{encoding}\").");

            var values = data.Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            for (var i = 0; i < values.Length && i < layer.Tiles.Length; i++)
            {
                // The flip and rotation bits are masked off and dropped, so a flipped tile loads
                // unflipped, while Nez keeps them on the layer tile as flip flags.
                var gid = (int)(uint.Parse(values[i], CultureInfo.InvariantCulture) & GidMask);
                if (gid == 0)
                    continue;
                var tileset = map.GetTilesetForTileGid(gid);
                tileset.Tiles.TryGetValue(gid - tileset.FirstGid, out var tilesetTile);
                layer.Tiles[i] = new TmxLayerTile
                {
                    Gid = gid,
                    X = i % layer.Width,
                    Y = i / layer.Width,
                    Tileset = tileset,
                    TilesetTile = tilesetTile
                };
            }
            return layer;
        }

        static TmxObjectGroup ReadObjectGroup(XElement element)
        {
            var group = new TmxObjectGroup
            {
                Name = (string)element.Attribute("name") ?? "",
                Properties = ReadProperties(element)
            };
            foreach (var objectElement in element.Elements("object"))
            {
                group.Objects.Add(new TmxObject
                {
                    Id = ReadInt(objectElement, "id"),
                    Name = (string)objectElement.Attribute("name") ?? "",
                    // Tiled 1.9+ writes the type as "class"
                    Type = (string)objectElement.Attribute("type") ?? (string)objectElement.Attribute("class") ?? "",
                    X = ReadFloat(objectElement, "x"),
                    Y = ReadFloat(objectElement, "y"),
                    Width = ReadFloat(objectElement, "width"),
                    Height = ReadFloat(objectElement, "height"),
                    Properties = ReadProperties(objectElement)
                });
            }
            return group;
        }

        /// <summary>
        /// The element's &lt;properties&gt; as name to value (a multi-line value is the element's
        /// text), or null when it has none.
        /// </summary>
        static Dictionary<string, string> ReadProperties(XElement element)
        {
            var propertiesElement = element.Element("properties");
            if (propertiesElement == null)
                return null;
            var properties = new Dictionary<string, string>();
            foreach (var property in propertiesElement.Elements("property"))
                properties[(string)property.Attribute("name")] = (string)property.Attribute("value") ?? property.Value;
            return properties;
        }

        static int ReadInt(XElement element, string name, int defaultValue = 0)
        {
            var attribute = element.Attribute(name);
            return attribute != null ? int.Parse(attribute.Value, CultureInfo.InvariantCulture) : defaultValue;
        }

        static float ReadFloat(XElement element, string name, float defaultValue = 0f)
        {
            var attribute = element.Attribute(name);
            return attribute != null ? float.Parse(attribute.Value, CultureInfo.InvariantCulture) : defaultValue;
        }
    }
}
