// Stand-in for XNA 3.1: the content manager, reading placeholder files (png, spritefont, fx, wav, mp3, xml) instead of XNB.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager
    {
        Dictionary<string, object> loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string RootDirectory { get; set; }

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory) { RootDirectory = rootDirectory; }

        public T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            object asset;
            if (!loaded.TryGetValue(key, out asset))
                loaded[key] = asset = Read(typeof(T), assetName, Find(key));
            return (T)asset;
        }

        /// <summary>
        /// This only forgets the cached assets; XNA's Unload also disposes every loaded asset. In
        /// both, a later Load of the same name reads the file again.
        /// </summary>
        public void Unload() { loaded.Clear(); }

        // The file under the root whose path without extension is the asset name, in any case.
        string Find(string key)
        {
            string root = Path.Combine(AppContext.BaseDirectory, RootDirectory);
            EnumerationOptions options = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive, RecurseSubdirectories = true };
            if (Directory.Exists(root))
                foreach (string file in Directory.EnumerateFiles(root, Path.GetFileName(key) + ".*", options))
                    if (string.Equals(Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/'), key, StringComparison.OrdinalIgnoreCase))
                        return file;
            throw new ContentLoadException("Error loading \"" + key + "\". File not found.");
        }

        object Read(Type type, string name, string file)
        {
            if (type == typeof(Texture2D))
            {
                ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
                byte[] d = image.Data;
                Texture2D texture = new Texture2D(image.Width, image.Height) { Name = name, pixels = new uint[image.Width * image.Height] };
                for (int i = 0; i < texture.pixels.Length; i++)
                    texture.pixels[i] = (uint)(d[i * 4 + 3] << 24 | d[i * 4] << 16 | d[i * 4 + 1] << 8 | d[i * 4 + 2]);
                return texture;
            }
            if (type == typeof(SpriteFont))
            {
                XDocument font = XDocument.Load(file);
                return new SpriteFont((float)font.Descendants("Size").First(), (float?)font.Descendants("Spacing").FirstOrDefault() ?? 0);
            }
            if (type == typeof(Effect))
            {
                // A placeholder may declare arrays ("float SampleWeights[15];"); they get their length.
                Effect effect = new Effect();
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(file), @"(\w+)\s*\[\s*(\d+)\s*\]"))
                    effect.Parameters[m.Groups[1].Value].SetValue(new float[int.Parse(m.Groups[2].Value)]);
                return effect;
            }
            // Sounds and songs keep only their name here; no audio data is read from the file,
            // unlike XNA.
            if (type == typeof(SoundEffect))
                return new SoundEffect { Name = name };
            if (type == typeof(Song))
                return new Song { Name = name };
            if (type == typeof(Model))
                return ReadModel(XDocument.Load(file).Root);
            // Any other asset type is deserialised from XML with XmlSerializer, whereas XNA reads
            // it from XNB through its content type readers.
            using (FileStream stream = File.OpenRead(file))
                return new XmlSerializer(type).Deserialize(stream);
        }

        Model ReadModel(XElement x)
        {
            List<ModelBone> bones = new List<ModelBone>();
            foreach (XElement b in x.Elements("Bone"))
            {
                int parent = (int?)b.Attribute("Parent") ?? -1;
                bones.Add(new ModelBone { Index = bones.Count, Parent = parent < 0 ? null : bones[parent], Transform = ParseMatrix((string)b.Attribute("Transform")) });
            }
            List<ModelMesh> meshes = new List<ModelMesh>();
            foreach (XElement m in x.Elements("Mesh"))
            {
                List<ModelMeshPart> parts = new List<ModelMeshPart>();
                foreach (XElement p in m.Elements("Part"))
                {
                    BasicEffect effect = new BasicEffect();
                    if (p.Attribute("Texture") != null)
                        effect.Parameters["Texture"].SetValue(Load<Texture2D>((string)p.Attribute("Texture")));
                    parts.Add(new ModelMeshPart { Effect = effect });
                }
                meshes.Add(new ModelMesh { ParentBone = bones[(int?)m.Attribute("Bone") ?? 0], MeshParts = new ModelMeshPartCollection(parts) });
            }
            Model model = new Model { Bones = new ModelBoneCollection(bones), Meshes = new ModelMeshCollection(meshes) };
            // The model's Tag is read here from an XML element that names its type, whereas XNA
            // fills it from the content processor's output.
            XElement tag = x.Element("Tag");
            if (tag != null)
                model.Tag = new XmlSerializer(FindType((string)tag.Attribute("Type"))).Deserialize(tag.Elements().First().CreateReader());
            return model;
        }

        // "Namespace.Type, Assembly"; a type in an assembly already loaded may also go without the assembly.
        static Type FindType(string name)
        {
            Type type = Type.GetType(name);
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                type = type ?? a.GetType(name.Split(',')[0].Trim());
            return type;
        }

        static Matrix ParseMatrix(string text)
        {
            if (text == null)
                return Matrix.Identity;
            float[] f = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Matrix(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10], f[11], f[12], f[13], f[14], f[15]);
        }
    }
}
