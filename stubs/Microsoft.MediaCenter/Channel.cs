// Stand-in for the media centre SDK's guide channel type (Microsoft.MediaCenter.Guide.Channel),
// which no registry serves. The records in ChannelData only hold a reference to it; no member
// of it is called.
namespace Microsoft.MediaCenter.Guide
{
    public class Channel
    {
    }
}
