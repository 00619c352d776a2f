namespace GALSAREN_Service
{
    /// <summary>
    /// common tools for galsaren
    /// </summary>
    class MediaCenter
    {
    }
}
