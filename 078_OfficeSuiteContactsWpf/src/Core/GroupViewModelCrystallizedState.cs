namespace OfficeSuite.Contacts.Wpf.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using OfficeSuite.Contacts.Wpf.ViewModels.Groups;

    /// <summary>
    /// Crystallized state that can be used to compare objects quickly without knowing what's inside view model and does not have to be the same instance in order for the diff-check to be able to work.
    /// NOTE: We have created separate classes for collection items although they basically contain the same <see cref="object">strings</see> as contacts because we might need to change it (and introduce a new property for example), then being coupled would causing the change to be implemented in both group and contact.
    /// </summary>
    internal class GroupViewModelCrystallizedState
    {
        public GroupViewModelCrystallizedState(IGroupViewModel group)
        {
            Name = group.Name ?? string.Empty;
            Notes = group.Notes ?? string.Empty;
            // The member list is copied, so members added to or removed from the group afterwards
            // show up only in a newer snapshot.
            Contacts = group.Contacts.Select(x => new GroupContactViewModelCrystallizedState(x)).ToList();
        }

        private string Name { get; }

        private string Notes { get; }

        private IReadOnlyList<GroupContactViewModelCrystallizedState> Contacts { get; }

        public bool HasChanges(GroupViewModelCrystallizedState other)
        {
            // The other snapshot must be non-null; member lists go through the same per-item
            // comparison as contact collections.
            return Name != other.Name ||
                   Notes != other.Notes ||
                   Contacts.IsDifferentFrom(other.Contacts, (left, right) => left.HasChanges(right));
        }

        public void UpdateGroupContactState(IGroupContactViewModel groupContactViewModel)
        {
            // Single throws if no member or more than one member has this id, so only members
            // captured in this snapshot may be passed. Refreshing a member makes its current
            // values the new baseline.
            var current = Contacts.Single(x => x.Id == groupContactViewModel.Id);
            current.UpdateState(groupContactViewModel);
        }

        /// <summary>
        /// Helper that contains the state of a group member.
        /// </summary>
        private class GroupContactViewModelCrystallizedState
        {
            public GroupContactViewModelCrystallizedState(IGroupContactViewModel contact)
            {
                // Sharing UpdateState keeps first capture and later refreshes normalized the same
                // way.
                UpdateState(contact);
            }

            public ulong Id { get; private set; }

            private ulong? ContactId { get; set; }

            private int? ContactAccountId { get; set; }

            private string Email { get; set; }

            private string Name { get; set; }

            public bool HasChanges(GroupContactViewModelCrystallizedState other)
            {
                // Id is not compared, so members with different ids but the same email, name,
                // contact id and account id count as unchanged.
                return Email != other.Email ||
                       Name != other.Name ||
                       ContactId != other.ContactId ||
                       ContactAccountId != other.ContactAccountId;
            }

            public void UpdateState(IGroupContactViewModel contact)
            {
                Id = contact.Id;
                ContactId = contact.ContactId;
                ContactAccountId = contact.ContactAccountId;
                Email = contact.Email ?? string.Empty;
                Name = contact.Name ?? string.Empty;
            }
        }
    }
}
