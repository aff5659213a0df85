/*
 * Author settings with change notification: a nullable default author kind and a custom author
 * name.
 */
using System.ComponentModel;

namespace MiraLor.Settings;

public interface IOldAuthorSettings : INotifyPropertyChanged
{
    AuthorType? DefaultAuthor { get; set; }

    string CustomAuthorName { get; set; }
}
