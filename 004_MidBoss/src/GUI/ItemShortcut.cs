/*
 * Represents one quickbar slot that remembers an item by entity reference and uses or throws it
 * when clicked. It draws the item with a stack count and with rarity and curse tints. For a
 * consumable it also keeps a separately spawned proxy copy, which the Item getter falls back to
 * once the reference no longer resolves to an item. Each Update asks the parent quickbar's
 * EquipWindow whether the item is still available, which enables or disables the slot and sets the
 * count, and it takes up the parent's active flag. Save and Load convert the reference, the
 * proxy's data and the throw flag to XML and back.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.GUI
{
    public class ItemShortcut : OnscreenButton
    {
        /// <summary>
        /// Static gate that Click checks before any use or throw, so it applies to every slot at
        /// once.
        /// </summary>
        public static bool CanUseShortcuts = false;


        public ItemShortcut(Galsavel.Framework.Xna.Fonts.Font font,
            Galsavel.Framework.Xna.Fonts.Font bindFont, float ptSize, int x, int y,
            bool showFrame=true) 
            : this("", font, bindFont, ptSize, x, y, showFrame) { }        

        /// <summary>
        /// Idle frame colour: black mixed one tenth toward white, at half opacity; used when the
        /// item is missing or common.
        /// </summary>
        private Color defaultColor = Color.Black.Mix(Color.White, 0.1f) * 0.5f;

        public ItemShortcut(string name, Galsavel.Framework.Xna.Fonts.Font font,
            Galsavel.Framework.Xna.Fonts.Font bindFont, float ptSize, int x, int y,
            bool showFrame = true) 
            : base(name, font, bindFont, ptSize, null, x, y, showFrame)
        {
            // Disabled slots still receive mouse input, so MouseUp can clear them with a right
            // click.
            handleMouseWhileDisabled = true;
            secondaryColor = defaultColor;

            // Count label in the top-left corner, 3 pixels shorter than the slot; hidden until
            // Update finds more than one item.
            stackLabel = new Galsavel.Framework.Xna.GUI.Widgets.Label(
                "0", bindFont, bindFont.DefaultSize, 1, 0, Width, Height-3
            );
            stackLabel.TextAlign = TextAlign.TopLeft;
            stackLabel.ClickThrough = true;
            stackLabel.Hide();
            AddChild(stackLabel);
        }


        private static Effect _paletteEffect;
        /// <summary>
        /// Built lazily once both the palette and the content manager exist; until then it returns
        /// null and is retried on the next access.
        /// </summary>
        private static Effect paletteEffect
        {
            get
            {
                if (_paletteEffect != null)
                {
                    return _paletteEffect;
                }

                if (Engine.Palette != null && Resources.Content != null)
                {
                    _paletteEffect = new PaletteEffect(Engine.Palette, Resources.Content);
                }

                return _paletteEffect;
            }
        }


        /// <summary>
        /// The base click always runs, but the use or throw needs shortcuts to be globally allowed
        /// and the slot to be enabled. Active is cleared afterwards, except on those early returns.
        /// </summary>
        public override void Click()
        {
            base.Click();

            if (!CanUseShortcuts)
            {
                return;
            }

            if (!IsEnabled)
            {
                return;
            }

            if (Item != null)
            {
                if (!Throwing)
                {
                    ((ItemQuickbar)Parent).EquipWindow.UseEquipFromQuickbar(
                        Item, consumable
                    );
                }
                else
                {
                    // A throw needs an AbilitiesWidget in the GUI and a Throw ability among the
                    // player's active abilities; if the player or the widget is missing, nothing
                    // happens.
                    var tossHud = Engine.GUI.Widgets.Where(w => w is AbilitiesWidget)
                        .Select(w => (AbilitiesWidget)w).FirstOrDefault();

                    if (Engine.Player != null && tossHud != null)
                    {
                        var throwAbility = Engine.Player.ActiveAbilities
                            .Where(a => a is Throw).Select(a => (Throw)a)
                            .FirstOrDefault();

                        // Without the ability, the slot plays the refusal sound if that resource
                        // exists and writes a log message.
                        if (throwAbility != default(Throw))
                        {
                            tossHud.Throw(Item);
                        }
                        else
                        {
                            var nopeSound = Resources.GetSound("sound_nope");
                            if (nopeSound != null)
                            {
                                nopeSound.Play();
                            }
                            GameLog.Write("The Throw ability must be equipped to do that.");
                        }
                    }
                }
            }

            Active = false;
        }


        /// <summary>
        /// Picks the tool tip kind from the item-comparison setting at the time of creation.
        /// </summary>
        protected override ToolTipWidget CreateToolTipWidget()
        {
            if (Engine.CompareItemShortcutItems)
            {
                return new ParentToolTip(ToolTip, 0, 0);
            }
            else
            {
                return base.CreateToolTipWidget();
            }
        }


        /// <summary>
        /// When the existing tool tip widget's kind no longer matches the comparison setting, it is
        /// unloaded.
        /// </summary>
        protected override void UpdateToolTip()
        {
            if (Engine.CompareItemShortcutItems && !(ToolTipWidget is ParentToolTip))
            {
                ToolTipWidget.Unload();
            }
            if (!Engine.CompareItemShortcutItems && ToolTipWidget is ParentToolTip)
            {
                ToolTipWidget.Unload();
            }

            var item = Item;
            if (item != null && Engine.Player != null && Engine.Player.Mobile != null)
            {
                // Reports the player's mobile as the item's owner before the tool tip is filled
                // in.
                item.OnOwnerChanged(null, Engine.Player.Mobile);
                ItemSlot.ShowItemToolTip(Item, ToolTipWidget, ToolTip, Throwing);
            }
            else
            {
                // With no item or no player mobile, the frame returns to the idle colour.
                secondaryColor = defaultColor;
            }
            ToolTip.Opacity = Engine.ToolTipOpacity;
            ToolTip.Color = Engine.Colors.ToolTipBackground;
        }

        /// <summary>
        /// Returns true whether or not an item was drawn.
        /// </summary>
        protected override bool CustomRender(SpriteBatch batch, int x, int y)
        {
            var item = Item;
            if (item != null && item.Sprite != null)
            {
                if (item.Palettized)
                {
                    // A palettized item needs the palette shader, so the batch is ended and
                    // restarted in Immediate mode with it, then restored through BeginRender after
                    // drawing.
                    batch.End();
                    batch.Begin(SpriteSortMode.Immediate, paletteEffect);
                }

                var color = item.Color;
                // Disabled slots draw at 60 percent of the item's alpha, so an opaque item gets
                // 255 * 0.6 = 153.
                color.A = (byte)(color.ToVector4().W *
                    (IsDisabled ? 0.6f : 1f) * 255);

                item.RenderInventory(batch, CenterOptions.Middle,
                    new Rectangle(x, y, Width, Height), color);

                if (item.Palettized)
                {
                    batch.End();
                    BeginRender(batch);
                }
            }
            return true;
        }
        

        private Galsavel.Framework.Xna.GUI.Widgets.Label stackLabel;


        protected override void MouseMove(
            int x, int y,
            int alphaX, int alphaY,
            bool leftButton, bool middleButton,
            bool rightButton)
        {
            base.MouseMove(x, y, alphaX, alphaY, leftButton, middleButton, rightButton);

            // Dragging across an enabled slot with the left button held highlights it.
            if (isMouseOver && leftButton && IsEnabled)
            {
                Active = true;
            }
        }


        /// <summary>
        /// Disabled slots keep their Active value when the pointer leaves.
        /// </summary>
        protected override void MouseOut(int x, int y)
        {
            base.MouseOut(x, y);

            if (!IsEnabled)
            {
                return;
            }
            Active = false;
        }


        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            var item = Item;
            // Active is cleared whenever the pointer is away; the parent check further down can
            // set it again in the same pass.
            if (!isMouseOver)
            {
                Active = false;
            }

            int has;
            // The EquipWindow decides whether the item is still available and also supplies the
            // stack count.
            if (((ItemQuickbar)Parent).EquipWindow.ItemInInventory(
                Item, consumable, out has, Throwing))
            {
                if (!IsEnabled)
                {
                    Enable();
                }
            }
            else
            {
                if (!IsDisabled)
                {
                    Disable();
                }
            }

            // The count text is refreshed on every pass but shown only for two or more.
            stackLabel.Text = has.ToStringInvariant();
            if (has > 1)
            {
                if (!stackLabel.Visible)
                {
                    stackLabel.Show();
                }
            }
            else
            {
                if (stackLabel.Visible)
                {
                    stackLabel.Hide();
                }
            }

            // While the quickbar is active, every enabled slot highlights.
            if (((ItemQuickbar)Parent).Active)
            {
                if (!IsDisabled)
                {
                    Active = true;
                }
            }

            // Non-common items tint the frame with their rarity colour at half strength.
            if (item != null && item.RarityCategory != ItemRarity.Common)
            {
                secondaryColor = Rarity.GetColor(item.RarityCategory) * 0.5f;
            }
            else
            {
                secondaryColor = defaultColor;
            }

            // Cursed items get an extra half-strength cursed tint; null removes it.
            if (item != null && HolyWater.IsCursedItem(item))
            {
                cursedColor = Engine.Colors.CursedColor * 0.5f;
            }
            else
            {
                cursedColor = null;
            }
            return base.Update(currentTime);
        }

        /// <summary>
        /// For a throw slot holding an item, draws the throw marker at the top-right corner,
        /// shifted one pixel right and one up.
        /// </summary>
        protected override void Render(SpriteBatch batch, int x, int y)
        {
            base.Render(batch, x, y);

            if (Throwing && Item != null)
            {
                var throwOverlay = Resources.GetTexture("item_throw");
                batch.Draw(throwOverlay, new Vector2(
                    x + Width - throwOverlay.Width + 1,
                    y - 1
                ), Color.White);
            }
        }

        /// <summary>
        /// Disabled slots ignore every button but right. A right click clears the slot and sets the
        /// static UpdateState, so the quickbar re-lays itself out on its next Update.
        /// </summary>
        protected override void MouseUp(int x, int y, Galsavel.Framework.Xna.Input.MouseButton button)
        {
            if (!IsEnabled && button != Galsavel.Framework.Xna.Input.MouseButton.Right)
            {
                return;
            }

            base.MouseUp(x, y, button);

            //  Right click should clear slot
            if (button == Galsavel.Framework.Xna.Input.MouseButton.Right)
            {
                Item = null;
                ItemQuickbar.UpdateState = true;
            }
        }


        /// <summary>
        /// An empty slot saves as Null. A consumable saves as a Consumable element holding the
        /// reference and the item's own saved XML, and any other item saves as the bare reference.
        /// A throw slot adds isThrownShortcut.
        /// </summary>
        public XElement Save()
        {
            var item = Item;
            if (item == null)
            {
                return new XElement("Null");
            }

            if (consumable)
            {
                var element = new XElement("Consumable");
                element.Add(this.item.ToXml());

                // Built from whatever Item resolves to now: the live entity if it still exists,
                // otherwise the proxy. It is cached until Item is set again.
                if (proxyXml == null)
                {
                    proxyXml = item.Save();
                }

                element.Add(proxyXml);

                if (Throwing)
                {
                    element.Add(new XAttribute("isThrownShortcut", Throwing));
                }
                return element;
            }
            else
            {
                var element = this.item.ToXml();

                if (Throwing)
                {
                    element.Add(new XAttribute("isThrownShortcut", Throwing));
                }
                return element;
            }
        }


        /// <summary>
        /// Dispatches on the element name; any other name, such as Null, changes only Throwing,
        /// which defaults to false. Any exception empties the slot.
        /// </summary>
        public void Load(XElement xml)
        {
            try
            {
                Throwing = xml.AttributeToBool("isThrownShortcut", false);

                if (xml.Name == "Consumable")
                {
                    item = default(EntityReference).FromXml(xml.Element("EntityReference"));
                    // The proxy is spawned from the first child that is not the reference.
                    proxy = LoadProxy(xml.Elements().Where(
                        ele => ele.Name != "EntityReference"
                    ).FirstOrDefault());
                    consumable = true;
                }
                else if (xml.Name == "EntityReference")
                {
                    item = default(EntityReference).FromXml(xml);
                    consumable = false;
                }
            }
            catch
            {
                consumable = false;
                item = default(EntityReference);
                proxy = null;
            }
        }

        /// <summary>
        /// A null node or a missing type attribute throws here, and Load's catch turns that into an
        /// empty slot.
        /// </summary>
        private IItem LoadProxy(XElement node)
        {
            var type = node.Attribute("type").Value;
            var id = node.AttributeToLong("id").Value;
            return Entities.Spawner.SpawnInventoryItemFromXml(node, type, id);
        }

        /// <summary>
        /// The slot's item is this reference. proxy is a spawned copy kept for consumables, and
        /// proxyXml caches that item's saved form for Save.
        /// </summary>
        private EntityReference item;
        private MidBoss.Items.IItem proxy;
        private XElement proxyXml=null;
        private bool consumable = false;

        public MidBoss.Items.IItem Item
        {
            get
            {
                // The referenced entity wins while it resolves to an item; otherwise a consumable
                // falls back to its proxy.
                var entityItem = item.Entity as MidBoss.Items.IItem;
                if (entityItem != null)
                {
                    return entityItem;
                }
                else if (consumable && proxy != null)
                {
                    return proxy;
                }
                return null;
            }
            set
            {
                // Setting null stores an empty reference and marks the slot as non-consumable, so
                // any old proxy stays in place but is no longer returned.
                item = new EntityReference(value);
                consumable = value is MidBoss.Items.Consumable;

                // Each new consumable despawns the previous proxy and spawns a fresh copy from the
                // item's saved data under a new ID. It also clears the cached XML so Save rebuilds
                // it.
                if (consumable)
                {
                    if (proxy != null)
                    {
                        proxy.Despawn();
                    }
                    proxy = MidBoss.Entities.Spawner.SpawnInventoryItemFromXml(
                        value.Save(), value.Name,
                        MidBoss.Entities.Spawner.GetID());
                    proxyXml = null;
                }
            }
        }

        /// <summary>
        /// Set from the quickbar's context menu; it decides whether Click throws or uses, and it is
        /// passed to the tool tip and to the inventory check.
        /// </summary>
        public bool Throwing { get; set; }
    }
}
