/*
 * The three lifetimes a registration can carry; Singleton is the enum's default value 0.
 */
#nullable disable

namespace OfficeSuite.DependencyInjection;

public enum RegistrationLifetime
{
    Singleton,
    Hierarchical,
    Transient
}
