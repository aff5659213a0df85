/*
 * Wraps one stored signature for the selection lists. Id and flags are fixed at construction,
 * while setting Name writes straight back through the signature service by loading the entity,
 * changing its name and updating it.
 */
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using Prism.Mvvm;
using System;

namespace OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;

public class SignatureViewModel : BindableBase, ISignatureEntry
{
    private readonly ISignatureService signatureService;
    private string name;

    public SignatureViewModel(ulong id, string name, SignatureFlags signatureFlags, ISignatureService signatureService)
    {
        this.signatureService = signatureService;
        Id = id;
        this.name = name;
        Flags = signatureFlags;
    }

    public ulong Id { get; }

    public string Name
    {
        get => name;
        set
        {
            // Storage is touched only when the name actually changes; assigning the same value
            // does nothing.
            if(SetProperty(ref name, value))
            {
                var signature = signatureService.Get(Id);
                signature.Name = Name;
                signatureService.Update(signature);
            }
        }
    }

    public SignatureFlags Flags { get; }

    /// <summary>
    /// True when the Deleted flag is set, even if other flags are set too.
    /// </summary>
    public bool IsDeleted => Flags.HasFlag(SignatureFlags.Deleted);

    /// <summary>
    /// Only user-defined (custom) signatures can be renamed; system ones cannot.
    /// </summary>
    public bool CanEdit => Flags.HasFlag(SignatureFlags.UserDefined);
}
