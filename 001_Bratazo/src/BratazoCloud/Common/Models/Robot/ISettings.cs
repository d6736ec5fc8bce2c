/*
 * Eco mode, mute and language settings, each of which can be null.
 */
namespace BratazoCloud.Common.Models.Robot
{
    public interface ISettings
    {
        bool? EcoMode { get; set; }

        bool? Mute { get; set; }

        string Language { get; set; }
    }
}
