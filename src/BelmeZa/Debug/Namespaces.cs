// Sub-namespaces of the framework that the game imports but takes nothing from.
namespace BelmeZa.Debug { }
namespace BelmeZa.Console { }
namespace BelmeZa.Extension { }
namespace BelmeZa.CommonInterface { }
namespace BelmeZa.CommonInterface.RData { }
namespace BelmeZa.AudioManager { }
namespace BelmeZa.AttributeSystem { }
namespace BelmeZa.AtlasMaker { }
namespace BelmeZa.AchievementData { }
