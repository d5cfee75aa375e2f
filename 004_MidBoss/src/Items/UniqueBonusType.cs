/*
 * Lists the named values of a string-backed enumeration of unique item bonuses, with one static
 * instance per value and None as the default.
 */
using Galsavel.Framework;

namespace MidBoss.Items
{
    public class UniqueBonusType : FlexEnum<UniqueBonusType>
    {
        /// <summary>
        /// A parameterless construction yields None's value.
        /// </summary>
        public UniqueBonusType() : base(None.Value) { }
        /// <summary>
        /// The constructor is private, so values can only be declared inside this class. Each
        /// value's string equals its field name.
        /// </summary>
        private UniqueBonusType(string value) : base(value) { }

        public static readonly UniqueBonusType None = new UniqueBonusType("None");

        public static readonly UniqueBonusType Mimisbrunnr = new UniqueBonusType("Mimisbrunnr");
        public static readonly UniqueBonusType Grandmaster = new UniqueBonusType("Grandmaster");

        public static readonly UniqueBonusType GoreKick = new UniqueBonusType("GoreKick");
        public static readonly UniqueBonusType MultipurposeJewelry = new UniqueBonusType("MultipurposeJewelry");
        public static readonly UniqueBonusType SmashFist = new UniqueBonusType("SmashFist");
        public static readonly UniqueBonusType GoreFistGore = new UniqueBonusType("GoreFistGore");
        public static readonly UniqueBonusType GoreFistUnarmed = new UniqueBonusType("GoreFistUnarmed");
        public static readonly UniqueBonusType SwampBoots = new UniqueBonusType("SwampBoots");
        public static readonly UniqueBonusType BloodAxe = new UniqueBonusType("BloodAxe");
        public static readonly UniqueBonusType BloodHatchet = new UniqueBonusType("BloodHatchet");
        public static readonly UniqueBonusType AlchemistsManual = new UniqueBonusType("AlchemistsManual");
        public static readonly UniqueBonusType SpikedShield = new UniqueBonusType("SpikedShield");
        public static readonly UniqueBonusType FlameAegis = new UniqueBonusType("FlameAegis");
        public static readonly UniqueBonusType PoisonersSatchel = new UniqueBonusType("PoisonersSatchel");
        public static readonly UniqueBonusType TemplarLongsword = new UniqueBonusType("TemplarLongsword");
        public static readonly UniqueBonusType PorkPoker = new UniqueBonusType("PorkPoker");
        public static readonly UniqueBonusType ColdIronCleaver = new UniqueBonusType("ColdIronCleaver");
        public static readonly UniqueBonusType RodOfDecay = new UniqueBonusType("RodOfDecay");
        public static readonly UniqueBonusType BoneArmor = new UniqueBonusType("BoneArmor");
        public static readonly UniqueBonusType EyeOfEternity = new UniqueBonusType("EyeOfEternity");
        public static readonly UniqueBonusType TemporalRing = new UniqueBonusType("TemporalRing");
        public static readonly UniqueBonusType SorcerorsCodex = new UniqueBonusType("SorcerorsCodex");
        public static readonly UniqueBonusType WingedCape = new UniqueBonusType("WingedCape");
        public static readonly UniqueBonusType SkinBoots = new UniqueBonusType("SkinBoots");
    }
}
