using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments
{
    public class LichLevelGenerator : LevelGenerator
    {
        static int _cachedWidth = -1;
        static int _cachedHeight = -1;

        public static int LevelWidth
        {
            get
            {
                if (_cachedWidth >= 0)
                    return _cachedWidth;
                var lines = Layout.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                _cachedWidth = lines.OrderByDescending(s => s.Length).Select(s => s.Length).First();
                return _cachedWidth;
            }
        }
        public static int LevelHeight
        {
            get
            {
                if (_cachedHeight >= 0)
                    return _cachedHeight;
                var lines = Layout.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                _cachedHeight = lines.Length;
                return _cachedHeight;
            }
        }


        #region Layout
        public const string Layout =
            //   0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF
            //   0         1         2         3         4         5         6         7         8         9
@"               #########               
               #       #               
               #       #               
               # 9   9 #               
               # 8 D 8 #               
               # 7   7 #               
               #       #               
               #       #               
###################=###################
#3333333#      %       %      #3333333#
#3333333#^  !CCCCCCMCCCCCC!  ^#3333333#
#3333333c    CCCCFCCCGCCCC    c3333333#
#3333333c    CCCCCCCCCCCCC    c3333333#
#3333333c    CCCCCCCCCCCCC    c3333333#
#3333333#    CCCCCCCCCCCCC    #3333333#
#3333333# //[CCCCCCXCCCCCC[// #3333333#
######### /##+////CCC////+##/ #########
#1111111# /##&****CCC****&##/ #2222222#
#1111111# ////****CCC****//// #2222222#
#1111111a   /*****CCC*****/   b2222222#
#1111111a   /****?CCC?****/   b2222222#
#1111111a   /*****CCC*****/   b2222222#
#1111111#   /*****CCC*****/   #2222222#
#1111111# ////****CCC****//// #2222222#
######### /##&****CCC****&##/ #########
        # /##+////CCC////+##/ #        
        # ////   !CCC!   //// #        
        #         CCC         #        
        ########  CCC  ########        
               #  CCC  #               
               #  CCC  #               
               #  CCC  #               
               # !CCC! #               
               #  CCC  #               
               #  CCC  #               
               #  CCC  #               
               #  CCC  #               
               #  CCC  #               
               # !CCC! #               
               #  CCC  #               
               #  CCC  #               
               #  CCC  #               
               #  CCC  #               
               #  CCC  #               
               # !CCC! #               
               #       #               
               ####T####               
               #       #               
               #       #               
               #       #               
               #   U   #               
               #       #               
               #       #               
               #       #               
               #########               ";
        #endregion


        public static readonly List<Type> FoolMinions = new List<Type> { typeof(Zombie), typeof(Ghost), typeof(HellRat), typeof(AetherBat), typeof(RotWorm) };
        public static readonly List<Type> GeneralMinions = new List<Type> { typeof(Skeleton), typeof(Minitaur), typeof(AnimatedArsenal), typeof(Ghoul), typeof(Wraith) };
        public static readonly List<Type> MonarchMinions = new List<Type> { typeof(Mortipede), typeof(Warlock), typeof(AnimatedArmor), typeof(Reaper), typeof(Megataur) };



        public LichLevelGenerator(Level parent, int seed)
            : base(parent, 1, 1, LevelWidth, LevelHeight, seed)
        {
            HasGuaranteedSpawns = false;
        }

        protected override float GenerateRooms()
        {
            Rooms[0, 0] = new LichLevelRoom(Parent, this, 0, 0);
            Rooms[0, 0].Generate();
            return 0;
        }

        public override void Generate(Point? from = null)
        {
            base.Generate(from);
            Parent.StairsUp = ((LichLevelRoom)Rooms[0, 0]).StairsUp;
            Parent.StairsDown = ((LichLevelRoom)Rooms[0, 0]).StairsDown;
        }
    }
}
