// Stand-in for the Windows Firewall COM type library (NetFwTypeLib), which no registry serves.
// It holds only the types and members that NetHelp.ConfigureWindowsAdvFirewall uses. Mono has no
// COM activation, so no class behind these interfaces can be reached and none is written.
using System.Collections;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2
    }

    public interface INetFwRule
    {
        NET_FW_ACTION_ Action { get; set; }
        string Description { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        string ApplicationName { get; set; }
        bool Enabled { get; set; }
        string InterfaceTypes { get; set; }
        string Name { get; set; }
    }

    public interface INetFwRules : IEnumerable
    {
        void Add(INetFwRule rule);
        void Remove(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }
}
