// Stand-in for namespaces of outside libraries that the project's files name only in using lines.
namespace BRIDAVEX.Client.Server.Common { }
namespace BRIDAVEX.Client.Server.Common.Friends.GiftSystem { }
namespace BRIDAVEX.Client.Social { }
namespace BRIDAVEX.Client.Social.Common { }
namespace BRIDAVEX.DataModel.Common { }
namespace BRIDAVEX.DataModel.Common.Friends { }
namespace Fenravan { }
namespace P31RestKit { }
namespace _BuildSystem.Scripts { }
namespace _BuildSystem.Scripts._Plugins._BaseScripts { }
