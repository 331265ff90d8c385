/*
 * Identifies each interactive object kind by an explicit integer and, for most members, a display
 * text held in a System.ComponentModel DescriptionAttribute. The values cover 0 to 109 and use
 * each number exactly once, but declaration order does not follow value order, because the numbers
 * 95 to 109 are placed inside the themed groups. Since every member has an explicit value, moving
 * lines changes no number, while changing a number changes which member any stored integer maps
 * to.
 */
using System;
using System.ComponentModel;

namespace Prinelix.Crafting
{
    /// <summary>
    /// The next unused value is 110. C# also accepts a repeated value, which would make two names
    /// share one number, so converting that number back to a name could yield either one.
    /// </summary>
    public enum InteractiveObjectType
    {
        /// <summary>
        /// INVALID is zero, so default(InteractiveObjectType) and any field of this type left
        /// unassigned read as INVALID rather than NONE.
        /// </summary>
        INVALID = 0,
        /// <summary>
        /// NONE is 1. Neither it nor INVALID carries a Description, so an attribute lookup on
        /// either one finds nothing.
        /// </summary>
        NONE = 1,

        // Containers
        [Description("Container")]
        CONTAINER = 2,

        // Tutorial
        [Description("Cocktail")]
        TUTORIAL_COCKTAIL = 3,
        /// <summary>
        /// The display text comes from the attribute, not the member name, so renaming a member
        /// leaves its shown text unchanged.
        /// </summary>
        [Description("Cocktail Items")]
        TUTORIAL_ITEMS = 4,

        // Buildables
        [Description("Foundation")]
        BUILDING_FOUNDATION = 5,
        /// <summary>
        /// Buildable entries use the unbroken run 5 to 17, from Foundation through Propeller, and
        /// the building materials continue at 18.
        /// </summary>
        [Description("Floor")]
        BUILDING_FLOOR = 6,
        [Description("Panel")]
        BUILDING_PANEL = 7,
        [Description("Wall")]
        BUILDING_WALL = 8,
        [Description("Door")]
        BUILDING_DOOR = 9,
        [Description("Steps")]
        BUILDING_STEPS = 10,
        [Description("Raft")]
        BUILDING_RAFT = 11,
        [Description("Motor")]
        BUILDING_FOUNDATION_RAFT_MOTOR = 12,
        [Description("Fish Trap")]
        BUILDING_TRAP_FISH = 13,
        [Description("Engine")]
        BUILDING_ENGINE = 14,
        [Description("Engine Pump")]
        BUILDING_ENGINE_PUMP = 15,
        [Description("Engine Cannister")]
        BUILDING_ENGINE_CANISTER = 16,
        [Description("Propeller")]
        BUILDING_ENGINE_PROPELLER = 17,

        // Building Materials
        [Description("Plank Scraps")]
        PLANK_SCRAP = 18,
        [Description("Corrugated Scraps")]
        CORRUGATED_SCRAP = 19,
        [Description("Steel Scraps")]
        STEEL_SCRAP = 20,
        [Description("Tarp")]
        TARP_PANEL = 21,

        // Crafting Materials
        [Description("Stick")]
        CRAFTING_STICK = 22,
        /// <summary>
        /// Crafting materials run from 22 to 30 here, while CRAFTING_FIBROUS_PLANT below uses 97,
        /// outside that run.
        /// </summary>
        [Description("Log")]
        CRAFTING_STICK_LOG = 23,
        [Description("Rock")]
        CRAFTING_ROCK = 24,
        [Description("Stone Tool")]
        CRAFTING_ROCK_SHARD = 25,
        [Description("Campfire")]
        CRAFTING_FIRE = 26,
        [Description("Fire Pit")]
        CRAFTING_FIRE_PIT = 27,
        [Description("Fire Spit")]
        CRAFTING_FIRE_SPIT = 28,
        [Description("Palm Leaf")]
        CRAFTING_PALM_LEAF = 29,
        [Description("Cloth")]
        CRAFTING_CLOTH = 30,
        [Description("Fibrous Plant")]
        CRAFTING_FIBROUS_PLANT = 97,

        // Fruits
        [Description("Coconut")]
        FOOD_COCONUT = 31,
        [Description("Drinkable Coconut")]
        FOOD_COCONUT_DRINKABLE = 32,
        [Description("Coconut Half")]
        FOOD_COCONUT_HALF = 33,
        [Description("Coconut Husk")]
        FOOD_COCONUT_HUSK = 34,
        /// <summary>
        /// Display texts are not unique: FOOD_COCONUT_GREEN shows "Coconut", just like FOOD_COCONUT
        /// at 31, so the text alone cannot identify one member.
        /// </summary>
        [Description("Coconut")]
        FOOD_COCONUT_GREEN = 35,
        [Description("Banana")]
        FOOD_BANANA = 36,
        [Description("Unripe Banana")]
        FOOD_BANANA_UNRIPE = 37,

        // Food
        [Description("Canned Beans")]
        FOOD_CAN_BEANS = 38,
        [Description("Opened Can of Beans")]
        FOOD_CAN_BEANS_OPENED = 39,
        [Description("Potato")]
        FOOD_POTATO = 40,
        [Description("Water Bottle")]
        FOOD_WATER_BOTTLE = 41,
        [Description("Small Meat")]
        FOOD_MEAT_SMALL = 42,
        /// <summary>
        /// Medium and large meat take 101 and 102, so the three meat sizes are not consecutive with
        /// FOOD_MEAT_SMALL at 42.
        /// </summary>
        [Description("Medium Meat")]
        FOOD_MEAT_MEDIUM = 101,
        [Description("Large Meat")]
        FOOD_MEAT_LARGE = 102,
        /// <summary>
        /// The text may differ from the member name: FOOD_GUAVA displays Quwawa Fruit, and
        /// TOOLS_ROPE below displays Lashing.
        /// </summary>
        [Description("Quwawa Fruit")]
        FOOD_GUAVA = 95,
        [Description("Kura Fruit")]
        FOOD_KURA = 96,

        // Medical
        [Description("Bandage")]
        MEDICAL_BANDAGE = 43,
        /// <summary>
        /// Medical supplies use the unbroken run 43 to 47.
        /// </summary>
        [Description("Morphine")]
        MEDICAL_MORPHINE = 44,
        [Description("Vitamins")]
        MEDICAL_VITAMINS = 45,
        [Description("Antibiotics")]
        MEDICAL_ANTIBIOTICS = 46,
        [Description("Antivenom")]
        MEDICAL_ANTIVENOM = 47,

        // Tools
        [Description("Crude Knife")]
        TOOLS_CRUDE_KNIFE = 48,
        /// <summary>
        /// Tools run from 48 to 79 in declaration order up to Goggles, and the remaining tools use
        /// 100 and 103 to 108.
        /// </summary>
        [Description("Knife")]
        TOOLS_KNIFE_SML = 49,
        [Description("Large Knife")]
        TOOLS_KNIFE_LRG = 50,
        [Description("Machette")]
        TOOLS_MACHETTE = 51,
        [Description("Hammer")]
        TOOLS_HAMMER = 52,
        [Description("Crude Hammer")]
        TOOLS_CRUDE_HAMMER = 53,
        [Description("Axe")]
        TOOLS_AXE = 54,
        [Description("Crude Axe")]
        TOOLS_CRUDE_AXE = 55,
        [Description("Flashlight")]
        TOOLS_FLASHLIGHT = 56,
        [Description("Torch")]
        TOOLS_TORCH = 57,
        [Description("Lighter")]
        TOOLS_LIGHTER = 58,
        [Description("Lantern")]
        TOOLS_LANTERN = 59,
        [Description("Camera")]
        TOOLS_CAMERA = 60,
        [Description("Binoculars")]
        TOOLS_BINOCULARS = 61,
        [Description("Bucket")]
        TOOLS_BUCKET = 62,
        [Description("Crude Spear")]
        TOOLS_CRUDE_SPEAR = 63,
        [Description("Speargun")]
        TOOLS_SPEAR_GUN = 64,
        [Description("Gun")]
        TOOLS_GUN = 65,
        [Description("Bow")]
        TOOLS_BOW = 66,
        [Description("Arrow")]
        TOOLS_ARROW = 67,
        [Description("Ducttape")]
        TOOLS_DUCTTAPE = 68,
        [Description("Lashing")]
        TOOLS_ROPE = 69,
        [Description("Compass")]
        TOOLS_COMPASS = 70,
        [Description("Flare")]
        TOOLS_FLARE = 71,
        [Description("Paddle")]
        TOOLS_PADDLE = 72,
        [Description("Whistle")]
        TOOLS_WHISTLE = 73,
        [Description("Jerrycan")]
        TOOLS_FUELCAN = 74,
        [Description("Fishing Rod")]
        TOOLS_CRUDE_FISHINGROD = 75,
        [Description("Labelmaker")]
        TOOLS_LABEL_MAKER = 76,
        [Description("Air Tank")]
        TOOLS_AIRTANK = 77,
        [Description("Flippers")]
        TOOLS_FLIPPERS = 78,
        [Description("Goggles")]
        TOOLS_GOGGLES = 79,
        [Description("Hand Drill")]
        TOOLS_HAND_DRILL = 100,
        [Description("Refined Knife")]
        TOOLS_REFINED_KNIFE = 103,
        [Description("Refined Spear")]
        TOOLS_REFINED_SPEAR = 104,
        [Description("Fishing Spear")]
        TOOLS_FISHING_SPEAR = 105,
        [Description("Refined Hoe")]
        TOOLS_REFINED_HOE = 106,
        [Description("Refined Bow")]
        TOOLS_REFINED_BOW = 107,
        [Description("Speargun Arrow")]
        TOOLS_SPEARGUN_ARROW = 108,

        // Animals
        [Description("Fish")]
        ANIMALS_FISH = 80,
        /// <summary>
        /// Animals use 80 to 84 here, while the seagull and bat below use 98 and 99.
        /// </summary>
        [Description("Lionfish")]
        ANIMALS_LION_FISH = 81,
        [Description("Crab")]
        ANIMALS_CRAB = 82,
        [Description("Stingray")]
        ANIMALS_STINGRAY = 83,
        [Description("Shark")]
        ANIMALS_SHARK = 84,
        [Description("Seagull")]
        ANIMAL_SEAGULL = 98,
        [Description("Bat")]
        ANIMAL_BAT = 99,

        // Easter Eggs
        [Description("Easter Egg")]
        EASTEREGG = 85,
        /// <summary>
        /// Easter egg entries run from 85 to 89.
        /// </summary>
        [Description("Wollie")]
        EASTEREGG_WOLLIE = 86,
        [Description("Mystery Box")]
        EASTEREGG_DEADEX = 87,
        [Description("Divers Slate")]
        EASTEREGG_DIVERSLATE = 88,
        [Description("Sign")]
        EASTEREGG_SIGN = 89,

        /// <summary>
        /// These trailing entries take 90 to 94, continuing directly after the easter egg run.
        /// </summary>
        [Description("Foundation Wedge")]
        BUILDING_FOUNDATION_WEDGE = 90,
        [Description("Floor Wedge")]
        BUILDING_FLOOR_WEDGE = 91,
        [Description("Roof")]
        BUILDING_ROOF = 92,
        [Description("Scrap")]
        SCRAP_BUOYANT = 93,
        [Description("Hoe")]
        FARMING_HOE = 94,
        /// <summary>
        /// PLAYER holds 109, the highest value in the enum.
        /// </summary>
        [Description("Player")]
        PLAYER = 109
    }
}
