/*
 * Holds the properties a DAV server reports for one resource, such as content metadata, calendar
 * and scheduling URLs, and the raw property and status lists. Instances are created through the
 * nested Builder. The Builder keeps each value in a private field set by chained With methods that
 * return the same builder, and Build copies every field into a new instance in a single object
 * initializer. Values the builder never received stay at their defaults: null for strings,
 * nullable values and collections, and false for IsHidden. Some properties can only be assigned
 * during that construction, while the rest keep public setters and may change after Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalendarComponents = OfficeSuite.Calendar.Domain.CalendarComponents;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public class CalDavResource
{
	/// <summary>
	/// Gets the builder's reference as is, so it is null unless WithActiveLocks ran before Build.
	/// </summary>
	public IReadOnlyCollection<ActiveLock> ActiveLocks { get; private set; }

	/// <summary>
	/// Identifies the content-language of the resource's content.
	/// </summary>
	public string ContentLanguage { get; private set; }

	/// <summary>
	/// Size of an uploaded resource in bytes.
	/// </summary>
	public int? ContentLength { get; private set; }

	/// <summary>
	/// File type of the uploaded resource. For example, image/jpeg or text/plain.
	/// </summary>
	public string ContentType { get; private set; }

	/// <summary>
	/// Timestamp formatted according to [RFC3339]; identifies when the resource was created.
	/// </summary>
	public DateTime? CreationDate { get; private set; }

	/// <summary>
	/// Uniquely identifies that state of the resource's content, which might be useful to determine,
	/// for example, whether any changes were made to your apponent's calendar
	/// </summary>
	public string ETag { get; private set; }

	/// <summary>
	/// False unless IsHidden was the builder's last hiding call before Build.
	/// </summary>
	public bool IsHidden { get; private set; }

	/// <summary>
	/// Timestamp formatted according to [RFC1123], Section 5.2.14; indicates the last time that the resource was modified.
	/// </summary>
	public DateTime? LastModifiedDate { get; private set; }

	/// <summary>
	/// The constructor sets an empty list here, but Build then assigns the builder's value, which
	/// is null unless WithProperties ran. The same holds for PropertyStatuses.
	/// </summary>
	public IReadOnlyCollection<CalDavProperty> Properties { get; private set; }

	public IReadOnlyCollection<CalDavPropertyStatus> PropertyStatuses { get; private set; }

	public ResourceTypes ResourceTypes { get; private set; }

	public string Uri { get; private set; }

    /// <summary>
    /// From here on, every property except DisplayName has a public setter and can be changed after
    /// Build. The ones above can only be set inside this class and its Builder.
    /// </summary>
    public string AddressBookHomeSetUrl { get; set; }

    /// <summary>
    /// Private, so outside code gets instances from the nested Builder, which as a nested type may
    /// also use the private setters.
    /// </summary>
    private CalDavResource()
	{
		Properties = new List<CalDavProperty>();
		PropertyStatuses = new List<CalDavPropertyStatus>();
	}

	public string CalendarColor { get; set; }

	public string CalendarData { get; set; }

	public string Recipient { get; set; }

	public string RequestStatus { get; set; }

	public string AddressData { get; set; }

	public string CalendarDescription { get; set; }

	public string CalendarHomeSet { get; set; }

	public string CalendarOrder { get; set; }

	public string CalendarTimeZone { get; set; }

	public string CalendarUserAddressSet { get; set; }

	public string CTag { get; set; }

	public string CurrentUserPrincipal { get; set; }

	/// <summary>
	/// Private setter, so the display name can't change after Build, unlike its neighbours.
	/// </summary>
	public string DisplayName { get; private set; }

	public string DropboxHomeUrl { get; set; }

	public string PrincipalCollectionSet { get; set; }

	public string PrincipalUrl { get; set; }

	public string ResourceClass { get; set; }

	public string ScheduleDefaultCalendarUrl { get; set; }

	public string ScheduleInboxUrl { get; set; }

	public string ScheduleOutboxUrl { get; set; }

	public EventTransparency ScheduleTransparency { get; set; }

	/// <summary>
	/// This is an integer tag that specifies the components that a calendar collection can
	/// contain. This is useful for clients that can parse calendar data from a collection to
	/// manage tasks. For example, clients can remove undesirable items from the server that cannot
	/// be edited on the mobile device.
	/// </summary>
	public CalendarComponents SupportedCalendarComponentSet { get; set; }

	/// <summary>
	/// Receives the builder's list, so several instances built from one builder share the same list
	/// object.
	/// </summary>
	public IEnumerable<string> SupportedReportSet { get; set; }

	public UserPrivileges UserPrivileges { get; set; }

	public string XmppUri { get; set; }

	/// <summary>
	/// Each With method overwrites one field and returns this, so calls chain and the last call for
	/// a field wins. Build reads the fields at call time, so one builder can produce several
	/// instances, and the collection references it holds end up shared between them.
	/// </summary>
	public class Builder
	{
		private IReadOnlyCollection<ActiveLock> activeLocks;
		private string calendarColor;
		private string calendarData;
		private string recipient;
		private string requestStatus;

		private string addressData;

		private string calendarDescription;

		private string calendarHomeSet;

		private string calendarOrder;

		private string calendarTimeZone;

		private string calendarUserAddressSet;

		private string contentLanguage;
		private int? contentLength;
		private string contentType;
		private DateTime? creationDate;

		private string cTag;

		private string currentUserPrincipal;
		private string displayName;

		private string dropboxHomeUrl;
		private string eTag;
		private bool isHidden;
		private DateTime? lastModifiedDate;

		private string principalCollectionSet;

		private string principalUrl;

		private IReadOnlyCollection<CalDavProperty> properties;
		private IReadOnlyCollection<CalDavPropertyStatus> propertyStatuses;
		private string resourceClass;

		private ResourceTypes resourceTypes;

		private string scheduleDefaultCalendarUrl;

		private string scheduleInboxUrl;

		private string scheduleOutboxUrl;

		private EventTransparency scheduleTransparency;

		private CalendarComponents supportedCalendarComponentSet;

		private IEnumerable<string> supportedReportSet;
		private string uri;

		private UserPrivileges userPrivileges;

		private string xmppUri;
        private string addressBookHomeSetUrl;

        /// <summary>
        /// Internal, so only this assembly can set the calendar color. Every other setter method on
        /// the builder is public.
        /// </summary>
        internal Builder WithCalendarColor(string calendarColor)
		{
			this.calendarColor = calendarColor;
			return this;
		}

		/// <summary>
		/// A builder field that has a With method but no assignment here never reaches the
		/// resource. Adding a property therefore means touching the field, its With method and this
		/// list.
		/// </summary>
		public CalDavResource Build()
		{
			return new CalDavResource
			{
				ActiveLocks = activeLocks,
				ContentLanguage = contentLanguage,
				ContentLength = contentLength,
				ContentType = contentType,
				CreationDate = creationDate,
				DisplayName = displayName,
				ETag = eTag,
				Uri = uri,
				IsHidden = isHidden,
                AddressBookHomeSetUrl = addressBookHomeSetUrl,
                LastModifiedDate = lastModifiedDate,
				Properties = properties,
				PropertyStatuses = propertyStatuses,

				CalendarColor = calendarColor,
				CurrentUserPrincipal = currentUserPrincipal,
				CTag = cTag,
				ResourceClass = resourceClass,
				CalendarDescription = calendarDescription,
				CalendarOrder = calendarOrder,
				CalendarHomeSet = calendarHomeSet,
				CalendarUserAddressSet = calendarUserAddressSet,
				DropboxHomeUrl = dropboxHomeUrl,
				PrincipalCollectionSet = principalCollectionSet,
				PrincipalUrl = principalUrl,
				ScheduleInboxUrl = scheduleInboxUrl,
				ScheduleOutboxUrl = scheduleOutboxUrl,
				SupportedCalendarComponentSet = supportedCalendarComponentSet,
				XmppUri = xmppUri,
				SupportedReportSet = supportedReportSet,
				ResourceTypes = resourceTypes,
				ScheduleTransparency = scheduleTransparency,
				UserPrivileges = userPrivileges,
				ScheduleDefaultCalendarUrl = scheduleDefaultCalendarUrl,
				CalendarTimeZone = calendarTimeZone,
				CalendarData = calendarData,
				Recipient = recipient,
				RequestStatus = requestStatus,
				AddressData = addressData
			};
		}

		/// <summary>
		/// IsHidden and IsNotHidden set the same flag, and whichever ran last before Build wins.
		/// Without either, the resource is not hidden.
		/// </summary>
		public Builder IsHidden()
		{
			isHidden = true;
			return this;
		}

		public Builder IsNotHidden()
		{
			isHidden = false;
			return this;
		}

		/// <summary>
		/// Stores the reference without copying, so later changes to the caller's collection remain
		/// visible through ActiveLocks.
		/// </summary>
		public Builder WithActiveLocks(IReadOnlyCollection<ActiveLock> activeLocks)
		{
			this.activeLocks = activeLocks;
			return this;
		}

		public Builder WithCalendarData(string calendarData)
		{
			this.calendarData = calendarData;
			return this;
		}

		public Builder WithRecipient(string recipient)
		{
			this.recipient = recipient;
			return this;
		}

		public Builder WithRequestStatus(string requestStatus)
		{
			this.requestStatus = requestStatus;
			return this;
		}

		public Builder WithAddressData(string addressData)
		{
			this.addressData = addressData;
			return this;
		}

		public Builder WithAddressBookHomeSetUrl(string addressBookHomeSetUrl)
		{
			this.addressBookHomeSetUrl = addressBookHomeSetUrl;
			return this;
		}

		public Builder WithCalendarDesciption(string calendarDescription)
		{
			this.calendarDescription = calendarDescription;
			return this;
		}

		public Builder WithCalendarHomeSet(string calendarHomeSet)
		{
			this.calendarHomeSet = calendarHomeSet;
			return this;
		}

		public Builder WithCalendarOrder(string calendarOrder)
		{
			this.calendarOrder = calendarOrder;
			return this;
		}

		public Builder WithCalendarTimeZone(string calendarTimeZone)
		{
			this.calendarTimeZone = calendarTimeZone;
			return this;
		}

		public Builder WithCalendarUserAddressSet(string calendarUserAddressSet)
		{
			this.calendarUserAddressSet = calendarUserAddressSet;
			return this;
		}

		public Builder WithContentLanguage(string contentLanguage)
		{
			this.contentLanguage = contentLanguage;
			return this;
		}

		/// <summary>
		/// Accepts null, which Build passes through unchanged to ContentLength.
		/// </summary>
		public Builder WithContentLength(int? contentLength)
		{
			this.contentLength = contentLength;
			return this;
		}

		public Builder WithContentType(string contentType)
		{
			this.contentType = contentType;
			return this;
		}

		public Builder WithCreationDate(DateTime? creationDate)
		{
			this.creationDate = creationDate;
			return this;
		}

		public Builder WithCTag(string cTag)
		{
			this.cTag = cTag;
			return this;
		}

		public Builder WithCurrentUserPrincipal(string currentUserPrincipal)
		{
			this.currentUserPrincipal = currentUserPrincipal;
			return this;
		}

		public Builder WithDisplayName(string displayName)
		{
			this.displayName = displayName;
			return this;
		}

		public Builder WithDropboxHomeUrl(string dropboxHomeUrl)
		{
			this.dropboxHomeUrl = dropboxHomeUrl;
			return this;
		}

		/// <summary>
		/// Kept as an opaque string; nothing here compares or normalizes it.
		/// </summary>
		public Builder WithETag(string eTag)
		{
			this.eTag = eTag;
			return this;
		}

		public Builder WithLastModifiedDate(DateTime? lastModifiedDate)
		{
			this.lastModifiedDate = lastModifiedDate;
			return this;
		}

		public Builder WithPrincipalCollectionSet(string principalCollectionSet)
		{
			this.principalCollectionSet = principalCollectionSet;
			return this;
		}

		public Builder WithPrincipalUrl(string principalUrl)
		{
			this.principalUrl = principalUrl;
			return this;
		}

		/// <summary>
		/// The stored value becomes UserPrivileges on the built resource.
		/// </summary>
		public Builder WithPrivileges(UserPrivileges userPrivileges)
		{
			this.userPrivileges = userPrivileges;
			return this;
		}
		/// <summary>
		/// Unlike most With methods, this one rejects null with ArgumentNullException, so after
		/// calling it Properties can't be null. The collection is kept by reference, not copied.
		/// </summary>
		public Builder WithProperties(IReadOnlyCollection<CalDavProperty> properties)
		{
			this.properties = properties ?? throw new ArgumentNullException(nameof(properties));
			return this;
		}

		/// <summary>
		/// Same null check as WithProperties, applied to the property status list.
		/// </summary>
		public Builder WithPropertyStatuses(IReadOnlyCollection<CalDavPropertyStatus> propertyStatuses)
		{
			this.propertyStatuses = propertyStatuses ?? throw new ArgumentNullException(nameof(propertyStatuses));
			return this;
		}

		public Builder WithResourceClass(string resourceClass)
		{
			this.resourceClass = resourceClass;
			return this;
		}

		/// <summary>
		/// Replaces any earlier resource types rather than combining them.
		/// </summary>
		public Builder WithResourceTypes(ResourceTypes resourceTypes)
		{
			this.resourceTypes = resourceTypes;
			return this;
		}

		public Builder WithScheduleDefaultCalendarUrl(string scheduleDefaultCalendarUrl)
		{
			this.scheduleDefaultCalendarUrl = scheduleDefaultCalendarUrl;
			return this;
		}

		public Builder WithScheduleInboxUrl(string scheduleInboxUrl)
		{
			this.scheduleInboxUrl = scheduleInboxUrl;
			return this;
		}

		public Builder WithScheduleOutboxUrl(string scheduleOutboxUrl)
		{
			this.scheduleOutboxUrl = scheduleOutboxUrl;
			return this;
		}

		public Builder WithScheduleTransparency(EventTransparency scheduleTransparency)
		{
			this.scheduleTransparency = scheduleTransparency;
			return this;
		}

		/// <summary>
		/// Stored as given; the component set is not checked or merged with earlier calls.
		/// </summary>
		public Builder WithSupportedCalendarComponentSet(CalendarComponents calendarComponents)
		{
			supportedCalendarComponentSet = calendarComponents;
			return this;
		}

		public Builder WithSupportedReportSet(IEnumerable<string> supportedReportSet)
		{
			// ToList takes a snapshot, so later changes to the caller's sequence don't show up in
			// the resource. A null argument throws ArgumentNullException instead of clearing the
			// value.
			this.supportedReportSet = supportedReportSet.ToList();
			return this;
		}

		/// <summary>
		/// Stored verbatim; no URI validation happens here or in Build.
		/// </summary>
		public Builder WithUri(string uri)
		{
			this.uri = uri;
			return this;
		}
		
		public Builder WithXmppUri(string xmppUri)
		{
			this.xmppUri = xmppUri;
			return this;
		}
	}
}
