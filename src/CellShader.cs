using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    /// <summary>
    /// The cel-shading effect actors are drawn with, and the keys of the parameters Actor.Draw sets
    /// for each mesh part.
    /// </summary>
    public class CellShader
    {
        public Effect effect;
        public string TextureIndex = "Texture";
        public string SkinnedIndex = "Skinned";
        public string BonesIndex = "Bones";
        public string WorldIndex = "World";

        public CellShader(FieldsGame game)
        {
            // The same shared instance the particle models clone, so they get the ramp too.
            effect = game.Content.Load<Effect>("effects/cellshader");
            effect.Parameters["CelMap"].SetValue(game.Content.Load<Texture2D>("Textures/CellShader"));
        }
    }
}
