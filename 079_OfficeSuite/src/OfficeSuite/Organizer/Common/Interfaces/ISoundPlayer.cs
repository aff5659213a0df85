/*
 * Declares one operation that plays a given value of the Sound enumeration.
 */
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Common.Interfaces;
public interface ISoundPlayer
{
    void Play(Sound sound);
}
