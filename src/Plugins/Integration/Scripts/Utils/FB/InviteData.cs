/*
 * Content for an invite or app request: a default message and link, per-network overrides, and the
 * recipient ids passed to the SDK.
 */
using System.Collections.Generic;

public class InviteData {
    public string _defaultLink;
    public string _defaultMessage;

    public Dictionary<SocialNetworkType, string> LinkSet;
    public Dictionary<SocialNetworkType, string> MessageSet;

    public string[] UserIds;

    public InviteData(string message, string link) {
        _defaultMessage = message;
        _defaultLink = link;
        LinkSet = new Dictionary<SocialNetworkType, string>();
        MessageSet = new Dictionary<SocialNetworkType, string>();
    }

    /// <summary>
    /// Starts from the defaults and replaces each value only when that network has its own entry,
    /// so a missing key keeps the default.
    /// </summary>
    public void GetData(SocialNetworkType type, out string message, out string link) {
        message = _defaultMessage;
        link = _defaultLink;

        if(MessageSet.ContainsKey(type)) {
            message = MessageSet[type];
        }

        if(LinkSet.ContainsKey(type)) {
            link = LinkSet[type];
        }
    }
}
