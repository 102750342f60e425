// Stand-in for XNA 3.1: the graphics device and its resources, which keep what they are given and draw nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework.Graphics
{
    // Fields in memory order B, G, R, A: the packed 0xAARRGGBB of XNA 3.1.
    public struct Color
    {
        public byte B, G, R, A;
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(float r, float g, float b) : this(new Vector4(r, g, b, 1)) { }
        public Color(Vector4 v) : this(Pack(v.X), Pack(v.Y), Pack(v.Z), Pack(v.W)) { }
        static byte Pack(float f) { return (byte)Math.Round(MathHelper.Clamp(f, 0, 1) * 255); }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color DarkOrange { get { return new Color(255, 140, 0); } }
        public static Color LightCyan { get { return new Color(224, 255, 255); } }
    }

    public enum PrimitiveType { PointList = 1, TriangleList = 4, TriangleStrip = 5 }
    public enum Blend { Zero = 1, One = 2, SourceAlpha = 5, InverseSourceAlpha = 6 }
    public enum BlendFunction { Add = 1 }
    public enum CullMode { None = 1, CullCounterClockwiseFace = 3 }
    public enum BufferUsage { None }
    public enum SurfaceFormat { Color = 1 }
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { None, SaveState }
    public enum SpriteEffects { None }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool SeparateAlphaBlendEnabled { get; set; }
        public Blend AlphaSourceBlend { get; set; }
        public Blend AlphaDestinationBlend { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public CullMode CullMode { get; set; }
        public bool PointSpriteEnable { get; set; }
        public float PointSize { get; set; }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
    }

    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public float AspectRatio { get { return (float)Width / Height; } }

        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Num.Vector4 v = Num.Vector4.Transform(N.V(source), N.M(world * view * projection));
            // Takes the viewport's corner as 0,0 and depth as 0 to 1, whereas XNA adds the
            // viewport's X and Y and scales depth by MinDepth and MaxDepth.
            return new Vector3((v.X / v.W + 1) * 0.5f * Width, (1 - v.Y / v.W) * 0.5f * Height, v.Z / v.W);
        }
    }

    public class VertexStream
    {
        /// <summary>
        /// Ignores its arguments, so no buffer is bound.
        /// </summary>
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) { }
    }

    public class VertexStreamCollection
    {
        VertexStream stream = new VertexStream();
        /// <summary>
        /// Every index gives the same stream object, unlike XNA, which keeps one stream per index.
        /// </summary>
        public VertexStream this[int index] { get { return stream; } }
    }

    public class TextureCollection
    {
        Texture[] textures = new Texture[16];
        public Texture this[int index] { get { return textures[index]; } set { textures[index] = value; } }
    }

    public class GraphicsDevice
    {
        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get; private set; }
        public IndexBuffer Indices { get; set; }
        public TextureCollection Textures { get; private set; }

        internal GraphicsDevice(int width, int height)
        {
            PresentationParameters = new PresentationParameters { BackBufferWidth = width, BackBufferHeight = height, BackBufferFormat = SurfaceFormat.Color };
            Viewport = new Viewport { Width = width, Height = height };
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
            Textures = new TextureCollection();
        }

        // What SpriteBatch drew since the last Present becomes the frame the screen shows.
        public void Present() { Screen.Present(); }
        /// <summary>
        /// Clear and the primitive draws keep nothing, so only SpriteBatch calls reach the screen
        /// through Screen.Draw.
        /// </summary>
        public void Clear(Color color) { }
        public void ResolveBackBuffer(ResolveTexture2D target) { }
        public void SetRenderTarget(int index, RenderTarget2D target) { }
        public void DrawIndexedPrimitives(PrimitiveType type, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType type, T[] data, int vertexOffset, int primitiveCount) where T : struct { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType type, T[] data, int vertexOffset, int numVertices, int[] indices, int indexOffset, int primitiveCount) where T : struct { }
    }

    public abstract class Texture
    {
        public string Name { get; set; }
    }

    public class Texture2D : Texture
    {
        internal uint[] pixels;
        public int Width { get; private set; }
        public int Height { get; private set; }
        internal Texture2D(int width, int height) { Width = width; Height = height; }
        public void GetData<T>(T[] data) where T : struct { MemoryMarshal.Cast<uint, T>(new Span<uint>(pixels)).CopyTo(data); }
    }

    public class ResolveTexture2D : Texture2D
    {
        /// <summary>
        /// Device, levels and format are ignored, and no pixels are allocated.
        /// </summary>
        public ResolveTexture2D(GraphicsDevice device, int width, int height, int levels, SurfaceFormat format) : base(width, height) { }
    }

    public class RenderTarget2D
    {
        Texture2D texture;
        /// <summary>
        /// The same texture is returned by every GetTexture call, and it has no pixels;
        /// SetRenderTarget and ResolveBackBuffer never write to it.
        /// </summary>
        public RenderTarget2D(GraphicsDevice device, int width, int height, int levels, SurfaceFormat format) { texture = new Texture2D(width, height); }
        public Texture2D GetTexture() { return texture; }
    }

    public class SpriteFont
    {
        float size, spacing;
        internal SpriteFont(float size, float spacing) { this.size = size; this.spacing = spacing; }

        // Every character is the same width; the widest line sets the width.
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            int chars = lines.Max(l => l.Length);
            // With size 10 and spacing 1, "ab\ncde" measures 3 * 6 + 2 * 1 = 20 wide and 2 * 13 =
            // 26 high; real XNA fonts measure each glyph.
            return new Vector2(chars == 0 ? 0 : chars * size * 0.6f + (chars - 1) * spacing, lines.Length * size * 1.3f);
        }
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { }
        /// <summary>
        /// Begin and End keep no state, so a Draw outside a Begin/End pair is accepted here, where
        /// XNA throws InvalidOperationException.
        /// </summary>
        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode) { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }
        public void Draw(Texture2D texture, Vector2 position, Color color) { Record(texture); }
        public void Draw(Texture2D texture, Rectangle destination, Color color) { Record(texture); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { Record(texture); }
        /// <summary>
        /// Font, position and colour are ignored; only the text is recorded, with line breaks
        /// turned into spaces.
        /// </summary>
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color) { Screen.Draw("text: " + text.Replace("\r", "").Replace("\n", " ")); }

        // Only loaded textures have names; render targets and resolve textures are not listed.
        static void Record(Texture2D texture)
        {
            if (texture.Name != null)
                Screen.Draw("image: " + texture.Name);
        }
    }

    public class EffectParameter
    {
        internal string name;
        internal object value;

        // One element per item of the array last set or declared in the .fx placeholder.
        public EffectParameterCollection Elements
        {
            get
            {
                // A new collection of empty parameters is built on every call, so values set on an
                // element are not kept by this parameter.
                EffectParameterCollection elements = new EffectParameterCollection();
                Array array = value as Array;
                for (int i = 0; array != null && i < array.Length; i++)
                    elements.list.Add(new EffectParameter());
                return elements;
            }
        }

        public Texture2D GetValueTexture2D() { return value as Texture2D; }
        public void SetValue(bool value) { this.value = value; }
        public void SetValue(float value) { this.value = value; }
        public void SetValue(float[] value) { this.value = value; }
        public void SetValue(Vector2[] value) { this.value = value; }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Vector4 value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Matrix[] value) { this.value = value; }
        public void SetValue(Texture value) { this.value = value; }
    }

    // Any name comes into being when first asked for, as if the shader declared it.
    public class EffectParameterCollection
    {
        internal List<EffectParameter> list = new List<EffectParameter>();
        public int Count { get { return list.Count; } }

        public EffectParameter this[string name]
        {
            get
            {
                // A name the effect does not declare gives null in XNA; here it is added and
                // returned.
                EffectParameter p = list.Find(e => e.name == name);
                if (p == null)
                    list.Add(p = new EffectParameter { name = name });
                return p;
            }
        }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public sealed class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        /// <summary>
        /// Every technique has exactly one pass, which does nothing.
        /// </summary>
        internal EffectPassCollection() : base(new[] { new EffectPass() }) { }
    }

    public class EffectTechnique
    {
        public EffectPassCollection Passes { get; private set; }
        internal EffectTechnique() { Passes = new EffectPassCollection(); }
    }

    public class EffectTechniqueCollection
    {
        Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique t;
                // An unknown technique name gives null in XNA; here a new empty technique is
                // created and kept.
                if (!techniques.TryGetValue(name, out t))
                    techniques[name] = t = new EffectTechnique();
                return t;
            }
        }
    }

    public class Effect
    {
        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        internal Effect()
        {
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            // This technique is not held in Techniques, so it differs from any technique looked up
            // by name.
            CurrentTechnique = new EffectTechnique();
        }

        public Effect Clone(GraphicsDevice device)
        {
            // The clone shares the source's Techniques collection, and array or texture values are
            // shared between the two sets of parameters, whereas XNA's clone is independent of its
            // source.
            Effect e = (Effect)MemberwiseClone();
            e.Parameters = new EffectParameterCollection();
            foreach (EffectParameter p in Parameters.list)
                e.Parameters[p.name].value = p.value;
            return e;
        }

        public void Begin() { }
        public void End() { }
        public void CommitChanges() { }
    }

    public class BasicEffect : Effect
    {
        internal BasicEffect() { }
        public Texture2D Texture { get { return Parameters["Texture"].GetValueTexture2D(); } }
    }

    public class ModelBone
    {
        public int Index { get; internal set; }
        public ModelBone Parent { get; internal set; }
        public Matrix Transform { get; set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones) : base(bones) { }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes) : base(meshes) { }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts) : base(parts) { }
    }

    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects) : base(effects) { }
    }

    public class ModelMeshPart
    {
        public Effect Effect { get; set; }
        public VertexDeclaration VertexDeclaration { get; private set; }
        public int StreamOffset { get; private set; }
        public int VertexStride { get; private set; }
        public int BaseVertex { get; private set; }
        public int NumVertices { get; private set; }
        public int StartIndex { get; private set; }
        public int PrimitiveCount { get; private set; }
    }

    public class ModelMesh
    {
        public ModelBone ParentBone { get; internal set; }
        public ModelMeshPartCollection MeshParts { get; internal set; }
        public ModelEffectCollection Effects { get { return new ModelEffectCollection(MeshParts.Select(p => p.Effect).Distinct().ToList()); } }
        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }
        /// <summary>
        /// Draws nothing.
        /// </summary>
        public void Draw() { }
    }

    public class Model
    {
        public ModelBoneCollection Bones { get; internal set; }
        public ModelMeshCollection Meshes { get; internal set; }
        public object Tag { get; set; }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destination)
        {
            foreach (ModelBone b in Bones)
                destination[b.Index] = b.Parent == null ? b.Transform : b.Transform * destination[b.Parent.Index];
        }
    }

    public struct VertexElement
    {
        internal int size;
        internal VertexElement(int size) { this.size = size; }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
        public static readonly VertexElement[] VertexElements = { new VertexElement(12), new VertexElement(4) };
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate) { Position = position; TextureCoordinate = textureCoordinate; }
        public static readonly VertexElement[] VertexElements = { new VertexElement(12), new VertexElement(8) };
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public static readonly VertexElement[] VertexElements = { new VertexElement(12), new VertexElement(12), new VertexElement(8) };
    }

    public class VertexDeclaration
    {
        VertexElement[] elements;
        public VertexDeclaration(GraphicsDevice device, VertexElement[] elements) { this.elements = elements; }
        /// <summary>
        /// The stream argument is ignored, and the stride is the sum of all element sizes; for
        /// VertexPositionTexture that is 12 + 8 = 20.
        /// </summary>
        public int GetVertexStrideSize(int stream) { return elements.Sum(e => e.size); }
    }

    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice device, int sizeInBytes, BufferUsage usage) { }
        /// <summary>
        /// The data is discarded.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct { }
    }

    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice device, Type indexType, int elementCount, BufferUsage usage) { }
        public void SetData<T>(T[] data) where T : struct { }
    }
}

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    // Only imported by the game; the namespace must exist.
    public interface IPackedVector
    {
    }
}
