// Stand-in for the framework namespaces that the files import but take nothing from.
namespace ColossalFramework.Steamworks
{
}

namespace ColossalFramework.Plugins
{
}

namespace ColossalFramework.Packaging
{
}

namespace ColossalFramework.DataBinding
{
}

namespace ColossalFramework.Importers
{
}
