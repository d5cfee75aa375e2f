using MidBossClassic.Cfg;
using MidBossClassic.Options;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;


namespace MidBossClassic.Ui
{
    public class OptionsMenu : UIWindow
    {
        public bool InGame;
        public Config Config = null;
        public int ColSize = 75;
        public int ColPadding = 7;
        public int CursorPos = 0;
        public int ViewPos = 0;
        public List<string> KeyBinds;
        public int MaxRows = 11;
        public bool AltPos = false;
        public bool Binding = false;
        public OrderedDictionary Items;        

        public OptionsMenu()
        {
            this.Visible = false;
            this.KeyBinds = new List<string>();
            this.MaxRows = 11;
            this.Items = new OrderedDictionary();
        }

        public bool IsInGame()
        {
            return this.InGame;
        }

        public void Apply()
        {
            var values = this.Items.Values;
            foreach (var item in values)
            {
                var option = item as MenuOption;
                if (option.Type == OptionType.Key)
                {
                    // Key options also save the alternate binding. Blank and Header rows are
                    // skipped.
                    this.Config.Set(option.CfgSection, option.CfgName, option.Value, true, option.AltValue);
                }
                else if (option.Type != OptionType.Blank && option.Type != OptionType.Header)
                {
                    this.Config.Set(option.CfgSection, option.CfgName, option.Value);
                }
            }
        }

        public Tuple<int, int, int> GetVolume()
        {
            // Each volume defaults to 1 if its item is absent. If a type appears more than once,
            // the last one wins.
            int masterz = 1;
            int soundz = 1;
            int musiz = 1;
            foreach(var item in this.Items.Values)
            {
                if(item is MasterVolume)
                {
                    masterz = ((MasterVolume)item).Value;
                }
                else if (item is SoundVolume)
                {
                    soundz = ((SoundVolume)item).Value;
                }
                else if (item is MusicVolume)
                {
                    musiz = ((MusicVolume)item).Value;
                }
            }
            return new Tuple<int,int,int>(masterz, soundz, musiz);
        }

        public void Reset()
        {
            this.Items.Clear();
            this.AddItem(new MasterVolume());
            this.AddItem(new SoundVolume());
            this.AddItem(new MusicVolume());
            this.AddItem(new RememberTarget());
            this.AddItem(new MultiKeyDiagonals());
            this.AddItem(new AttackOnBump());
            this.AddItem(new Blank("1"));
            this.AddItem(new Header("[Key binds]"));
            foreach (var bind in this.KeyBinds)
            {
                this.AddItem(new Key(bind));
            }
        }

        public void AddItem(MenuOption item)
        {
            // Keys are stored lowercased so that OnShow can match config names case-insensitively.
            // A repeated CfgName replaces the value but keeps its first position.
            this.Items[item.CfgName.ToLowerInvariant()] = item;
        }

        public void MoveCursor(KeyEvent @event, int key, object info)
        {
            var option = this.Items[this.CursorPos] as MenuOption;
            // Read before CursorPos moves, so the AltPos handling at the end uses the row the key
            // was pressed on, not the row moved to.
            bool isKey = option.Type == OptionType.Key;
            if ((string)info == "Down")
            {
                this.CursorPos++;
            }
            else if ((string)info == "Up")
            {
                this.CursorPos--;
            }

            // Left and Right on a numeric row change its value and return early, so the wrap, skip
            // and scroll steps below are not run.
            if (option.Type == OptionType.Int || option.Type == OptionType.Float)
            {
                if ((string)info == "Left")
                {
                    option.StepDown();
                    return;
                }
                else if ((string)info == "Right")
                {
                    option.StepUp();
                    return;
                }
            }

            // The wrap must come before CursorToNextItem, which indexes Items at CursorPos and
            // would go out of range otherwise.
            if (this.CursorPos >= this.Items.Count)
            {
                this.CursorPos = 0;
            }
            if (this.CursorPos < 0)
            {
                this.CursorPos = this.Items.Count - 1;
            }

            if ((string)info == "Down")
            {
                this.CursorToNextItem(1);
            }
            else if ((string)info == "Up")
            {
                this.CursorToNextItem(-1);
            }

            // Keeps the cursor inside the MaxRows window. With MaxRows 11 and the cursor at 14,
            // ViewPos becomes 4.
            if (this.CursorPos < this.ViewPos)
            {
                this.ViewPos = this.CursorPos;
            }
            else if (this.CursorPos >= this.ViewPos + this.MaxRows)
            {
                this.ViewPos = this.CursorPos - this.MaxRows + 1;
            }

            // Move to secondary key pos if this is a key option
            if (isKey)
            {
                if ((string)info == "Left" || (string)info == "Right")
                {
                    this.AltPos = !this.AltPos;
                }
            }
            else
            {
                this.AltPos = false;
            }
        }

        public void CursorToNextItem(int step=1)
        {
            bool reachedEnd = false;
            int pos = this.CursorPos;
            while (true)
            {
                // Items is an OrderedDictionary, so an int index reads by insertion position, not
                // by key. Stepping skips Blank and Header rows and wraps at both ends. If no row
                // is selectable, the loop stops after one full lap and CursorPos is left
                // unchanged. Items must not be empty, because the first lookup happens before any
                // bounds check.
                var option = this.Items[pos] as MenuOption;
                if (option.Type != OptionType.Blank && option.Type != OptionType.Header)
                {
                    this.CursorPos = pos;
                    break;
                }
                pos += step;
                if (pos >= this.Items.Count || pos < 0)
                {
                    reachedEnd = true;
                    if (pos < 0)
                    {
                        pos = this.Items.Count - 1;
                    }
                    else
                    {
                        pos = 0;
                    }
                }
                if (pos == this.CursorPos && reachedEnd)
                {
                    break;
                }
            }
        }

        public override void OnShow()
        {
            // Reset rebuilds Items before the cursor is placed, so CursorToNextItem sees the new
            // list. Here it moves the cursor past any leading Blank or Header rows.
            this.Reset();

            this.CursorPos = 0;
            this.ViewPos = 0;
            this.CursorToNextItem(1);

            foreach (var name in this.Config.GetOptions())
            {
                if (this.Items.ContainsKey(name.ToLowerInvariant()))
                {
                    var item = this.Items[name.ToLowerInvariant()] as MenuOption;
                    bool isKey;
                    if (item.Type == OptionType.Key)
                    {
                        isKey = true;
                    }
                    else
                    {
                        isKey = false;
                    }
                    var opt = this.Config.GetOption(item.CfgSection, item.CfgName, isKey);
                    // String options take the raw config text, and all other types take the parsed
                    // value.
                    if (item.Type != OptionType.String)
                    {
                        item.Value = opt.Value;
                        item.AltValue = opt.AltValue;
                    }
                    else
                    {
                        item.Value = opt.RawValue;
                        item.AltValue = opt.RawAltValue;
                    }
                }
            }
        }

        public void Unbind()
        {
            var option = this.Items[this.CursorPos] as MenuOption;
            if (option.Type == OptionType.Key)
            {
                if (this.AltPos)
                {
                    // Null marks the slot as unbound, and RenderOption then draws nothing for it.
                    option.AltValue = null;
                }
                else
                {
                    option.Value = null;
                }
            }
        }

        public void BindKey(int key)
        {
            var option = this.Items[this.CursorPos] as MenuOption;
            if (option.Type == OptionType.Key)
            {
                if (this.AltPos)
                {
                    option.AltValue = key;
                }
                else
                {
                    option.Value = key;
                }
            }
            // Binding mode ends even when the row under the cursor is not a key option.
            this.Binding = false;
        }

        public void Confirm()
        {
            var option = this.Items[this.CursorPos] as MenuOption;
            if (option.Type == OptionType.Boolean)
            {
                option.Toggle();
            }
            if (option.Type == OptionType.Key)
            {
                // Binding mode waits for the next key, which BindKey writes to the column chosen
                // by AltPos.
                this.Binding = true;
            }
        }

        public override void Render(ISurface screen)
        {
            if (!this.Visible)
            {
                return;
            }

            var pane = Content.GetImage("pane");
            if (!this.IsInGame())
            {
                screen.Blit(Content.GetImage("tilebackground"), new POINT(0,0));
            }
            screen.Blit(Content.GetImage("spotlight"), new POINT(0,0));
            screen.Blit(pane, new POINT(11,30));

            var initX = 24;
            var initY = 34;
            var y = initY;
            Font.DrawText(screen, "Options", 11, y, true, Align.Center, pane.Width);
            y += 14;
            // Without a config, only the title is drawn.
            if (this.Config == null)
            {
                return;
            }
            int tempI = 0;
            // This equals pane.Width - initX. For a 300-wide pane, 300 - 11 - 13 = 276.
            int middleWidth = (pane.Width - 11 - (initX - 11));

            for (int i = this.ViewPos; i < Math.Min(this.ViewPos + this.MaxRows, this.Items.Count); i++)
            {
                var key = i;
                var option = this.Items[key] as MenuOption;

                Font.DrawText(screen, option.Name, initX, y, true);
                RenderOption(screen, option, initX, y, middleWidth);
                if (i == this.CursorPos)
                {
                    if (option.Type != OptionType.Key)
                    {
                        screen.Blit(Content.GetImage("cursor"), new POINT(initX - 18, y));
                    }
                    // Put cursor at where ever the pos is
                    else if(!this.Binding)
                    {
                        // This is the left edge of the primary key column. With the defaults and
                        // width 276, it is 24 + 276 - 150 - 7 = 143. The alternate column is at
                        // 143 + 75 + 7 = 225, and the cursor is drawn 18 px left of either one.
                        // The cursor is hidden on a key row while a key is being bound.
                        var pos = (initX + middleWidth) - this.ColSize * 2 - this.ColPadding;
                        if (this.AltPos)
                        {
                            pos += this.ColSize + this.ColPadding;
                        }
                        screen.Blit(Content.GetImage("cursor"), new POINT(pos - 18, y));
                    }
                }
                y += 14;
                tempI++;
                if (tempI == this.MaxRows)
                {
                    break;
                }
            }
        }

        public void RenderOption(ISurface screen, MenuOption option, int x, int y, int width)
        {
            if (option.Type == OptionType.Boolean)
            {
                IImage image = option.Value == true ? Content.GetImage("checkon") : Content.GetImage("checkoff");
                screen.Blit(image, new POINT(x + width - image.Width, y));
            }
            else if (option.Type == OptionType.Int)
            {
                Font.DrawText(screen, PythonExtensions.ToStringInvariant(option.Value), 
                    x, y, true, Align.Right, width);
            }
            else if (option.Type == OptionType.Key)
            {
                // Primary
                if (option.Value != null)
                {
                    // The primary column sits ColSize + ColPadding to the left of the alternate
                    // column. A null binding leaves its column blank.
                    Font.DrawText(screen, InputHandler.GetKeyName(option.Value), 
                        x + width - this.ColSize * 2 - this.ColPadding, y, true, Align.Center, this.ColSize);
                }
                // Secondary
                if (option.AltValue != null)
                {
                    Font.DrawText(screen, InputHandler.GetKeyName(option.AltValue), 
                        x + width - this.ColSize, y, true, Align.Center, this.ColSize);
                }
            }
        }
    }
}
