namespace NetFwTypeLib
{
    // The values of FirewallAPI's enumerations that Firewall uses.

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
    }

    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1,
    }

    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_ALL = 0x7FFFFFFF,
    }
}
