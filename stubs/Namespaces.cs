// Stand-in for engine namespaces that SwordFish imports but takes no type from. This file is
// compiled into the SwordFish library (see SwordFish.csproj), since a namespace with no type in a
// referenced assembly does not exist for the compiler.
namespace RenveBex.Torque.Core.Xml { }
namespace RenveBex.Torque.MBP2D { }
namespace RenveBex.Torque.Materials.LBR { }
namespace RenveBex.Torque.Math { }
namespace RenveBex.Torque.MathUtil { }
namespace RenveBex.Torque.Platform { }
namespace RenveBex.Torque.Platform.Cache { }
namespace RenveBex.Torque.RenderManager { }
namespace RenveBex.Torque.Rendering { }
namespace RenveBex.Torque.Root { }
