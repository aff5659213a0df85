/*
 * Builds an extended collection-creation body that makes an address book. The display name is
 * written into both the display-name and address-book description elements. The resource type is
 * marked as both a collection and an address book. The prop element is then moved inside a set
 * element.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Communication.MkCol;

using System.Net.Http;
using System.Xml.Linq;
using static Domain.Protocol;

public class CreateCollectionRequest : CalDavRequest<CreateCollectionResult>
{
    private readonly string displayName;

    public CreateCollectionRequest(Uri uri, string displayName) : base(uri)
    {
        this.displayName = displayName;
    }

    protected override IEnumerable<XName> Properties => new List<XName>
    {
        Dav.DisplayName, CardDav.AddressbookDescription, Dav.ResourceType
    };

    public override HttpMethod HttpMethod => CalDav.Methods.MakeCollection;

    protected override XElement GetRequest() => new(Dav.MakeCollection);

    /// <summary>
    /// Expects root to already hold a prop element with the three children named in Properties.
    /// </summary>
    protected override void ConfigureRootElement(XElement root)
    {
        var prop = root.Element(Dav.Prop);

        prop.Element(Dav.DisplayName).Value = this.displayName;
        prop.Element(CardDav.AddressbookDescription).Value = this.displayName;
        var resTypeElement = prop.Element(Dav.ResourceType);
        resTypeElement.Add(new XElement(Dav.Collection));
        resTypeElement.Add(new XElement(CardDav.Addressbook));

        // Detached before re-adding so that the set element gets the prop itself and not a copy.
        prop.Remove();

        var set = new XElement(Dav.Set);
        set.Add(prop);

        root.Add(set);
    }
}
