// Namespaces that files import but that hold no types in this project.
namespace Prinelix.Player { }
namespace Prinelix.Player.UI { }
namespace Prinelix.Processing { }
namespace Prinelix.World_Map.World_Generation { }
namespace Prinelix.Utilities.Animation { }
namespace Prinelix.Sunlight { }
namespace Prinelix.Security { }
namespace Prinelix.Sandbox { }
namespace Prinelix.IO { }
namespace Prinelix.Extension { }
namespace Prinelix.Diagnostics { }
namespace Prinelix.Debugging { }
namespace Prinelix.CropFarming { }
namespace Prinelix.Crafting.Models { }
