/*
 * Maps conversation characters to the level entities that represent them, and turns those entities
 * into world or screen positions. FindCharacter depends on FindCharacterEntity for every character
 * except Mid, which the renderer locates itself. Most characters are looked up by entity type. Two
 * are looked up by an ID stored in the level's metadata.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna;
using MidBoss.Graphics;
using MidBoss.Entities;
using MidBoss.Environments;
using MidBoss.Entities.Special;

namespace MidBoss.GameModes
{
    public partial class MainGame : SteppedGameMode, IMidBossGameMode
    {
        public IEntity FindCharacterEntity(Convo.Character character) {
            if(character == Convo.Characters.Mid) {
                // Mid is the player, so the player's own mobile entity is returned and no level
                // lookup is done.
                return Engine.Player.Mobile;
            }
            else if(character == Convo.Characters.CutsceneSkeleton) {
                return level.FindEntity(typeof(CutsceneSkeleton));
            }
            else if(character == Convo.Characters.CutsceneZombie) {
                return level.FindEntity(typeof(CutsceneZombie));
            }
            else if(character == Convo.Characters.CatMerchant) {
                return level.FindEntity(typeof(Merchant));
            }
            else if(character == Convo.Characters.CratefishKing) {
                return level.FindEntity(typeof(CratefishKing));
            }
            else if(character == Convo.Characters.TheFool) {
                return level.FindEntity(typeof(TheFool));
            }
            else if(character == Convo.Characters.TheGeneral) {
                return level.FindEntity(typeof(TheGeneral));
            }
            else if(character == Convo.Characters.TheMonarch) {
                return level.FindEntity(typeof(TheMonarch));
            }
            else if(character == Convo.Characters.Chimera) {
                return level.FindEntity(typeof(Chimera));
            }
            else if(character == Convo.Characters.HTLWarlock) {
                IEntity internalEntity;
                // The warlock is found by the ID stored under "warlockID" rather than by type. If
                // no entity has that ID, the result is null.
                if(level.Entities.TryGetValue(level.Meta["warlockID"], out internalEntity)) {
                    return internalEntity;
                }
                return null;
            }
            else if(character == Convo.Characters.HTLMegataur) {
                IEntity internalEntity;
                if(level.Entities.TryGetValue(level.Meta["megataurID"], out internalEntity)) {
                    return internalEntity;
                }
                return null;
            }
            else {
                // Unmapped characters give null, which FindCharacter passes on as "no position".
                return null;
            }
        }

        public Vector3? FindCharacter(Convo.Character character, bool world = false) {
            // The viewport is reset to the full Width by Height and the camera is updated before
            // any projection, so the screen coordinates come from the current camera over the
            // whole view.
            GraphicsDevice.Viewport = new Viewport(0, 0, Width, Height);
            render.Camera.Update();

            if (character == Convo.Characters.Mid)
                return render.GetMidPosition(world);

            var ce = FindCharacterEntity(character);
            if (ce == null)
                return null;

            var pos = Renderer.EntityToWorld(ce);
            // This lifts the point to near the entity's top. For example, a world height of 2
            // raises it by 1.5.
            pos.Y += Renderer.EntityWorldHeight(ce) - 0.5f;
            return world ? (Vector3)pos : render.WorldToScreen(pos);
        }
    }
}
