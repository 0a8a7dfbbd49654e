/*
 * Feed post content with a default message, link and picture, plus per-network override
 * dictionaries. GetData resolves the message, link and picture. The adapter reads captions from
 * CaptionSet directly and uses an empty caption when no entry exists.
 */
using System.Collections.Generic;

public class PostWallData {
    private string _defaultPicture;
    private string _defaultLink;
    private string _defaultMessage;
    private string _defaultCaption;

    public Dictionary<SocialNetworkType, string> LinkSet;
    public Dictionary<SocialNetworkType, string> PictureSet;
    public Dictionary<SocialNetworkType, string> MessageSet;
    public Dictionary<AdditionalPostDataType, string> AdditionalData;
    public Dictionary<SocialNetworkType, string> CaptionSet;

    /// <summary>
    /// Every dictionary is created empty here, so callers can add overrides without null checks.
    /// </summary>
    public PostWallData(string message, string link, string picture) {
        _defaultMessage = message;
        _defaultPicture = picture;
        _defaultLink = link;
        _defaultCaption = string.Empty;
        LinkSet = new Dictionary<SocialNetworkType, string>();
        PictureSet = new Dictionary<SocialNetworkType, string>();
        MessageSet = new Dictionary<SocialNetworkType, string>();
        AdditionalData = new Dictionary<AdditionalPostDataType, string>();
        CaptionSet = new Dictionary<SocialNetworkType, string>();
    }

    /// <summary>
    /// Each output starts at its default and is replaced only if the given network has an entry.
    /// For example, a Facebook PictureSet entry with no Facebook MessageSet entry yields the
    /// Facebook picture and the default message.
    /// </summary>
    public void GetData(SocialNetworkType type, out string message, out string link, out string picture) {
        message = _defaultMessage;
        link = _defaultLink;
        picture = _defaultPicture;
        if(MessageSet.ContainsKey(type)) {
            message = MessageSet[type];
        }

        if(PictureSet.ContainsKey(type)) {
            picture = PictureSet[type];
        }

        if(LinkSet.ContainsKey(type)) {
            link = LinkSet[type];
        }
    }
}
