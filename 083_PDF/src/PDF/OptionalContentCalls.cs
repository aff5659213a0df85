using System;
using System.Collections;
using System.Collections.Generic;

namespace PDF
{
	/// <summary>The state a layer starts in when the document opens.</summary>
	public enum OptionalContentState
	{
		On,
		Off,
	}

	// The document's layers as the viewer's layers panel and its properties dialog read and change
	// them: the engine's tree of optional content groups, each item a node of it.
	public partial class OptionalContent
	{
		private readonly Document mDocument;
		private readonly unsafe CPdfOptionalContent* m_pOptionalContent;

		internal unsafe OptionalContent(Document document, CPdfOptionalContent* optionalContent)
		{
			mDocument = document;
			m_pOptionalContent = optionalContent;
		}

		/// <summary>The top items of the layer tree.</summary>
		public unsafe IEnumerable<Item> Items => new Item(this, m_pOptionalContent->GetTree());

		/// <summary>Turns the item's layer on when it is off, and off when it is on.</summary>
		public unsafe void Toggle(Item item)
		{
			Error.ThrowIfError(m_pOptionalContent->Toggle(item.Group));
			GC.KeepAlive(mDocument);
		}

		/// <summary>The ids of the layers that are turned off, at any depth of the tree.</summary>
		public ISet<ObjectId> GetHiddenGroups()
		{
			var hidden = new HashSet<ObjectId>();
			var pending = new Stack<Item>(Items);
			while (pending.Count > 0)
			{
				Item item = pending.Pop();
				if (item.IsEnabled && !item.IsTurnedOn)
					hidden.Add(item.Id);
				foreach (Item child in item)
					pending.Push(child);
			}
			return hidden;
		}

		internal unsafe bool IsOn(CPdfOptionalContentGroup* group) => m_pOptionalContent->IsOn(group) != 0;

		public partial class Item : IEnumerable<Item>
		{
			private readonly OptionalContent mOwner;
			private readonly unsafe CPdfOCGTree* m_pTree;

			internal unsafe Item(OptionalContent owner, CPdfOCGTree* tree)
			{
				mOwner = owner;
				m_pTree = tree;
			}

			internal unsafe CPdfOptionalContentGroup* Group => m_pTree->GetGroup();

			/// <summary>
			/// Whether the item is a layer that can be turned on and off (a node without a group
			/// only labels the layers under it).
			/// </summary>
			public unsafe bool IsEnabled => Group != null;

			public unsafe bool IsTurnedOn => IsEnabled && mOwner.IsOn(Group);

			public unsafe string Name
			{
				get
				{
					char* name = IsEnabled ? Group->GetName() : null;
					return name == null ? null : new string(name);
				}
				set
				{
					fixed (char* pName = value)
						Error.ThrowIfError(Group->SetName(pName));
				}
			}

			public unsafe bool IsLocked
			{
				get => IsEnabled && Group->IsLocked() != 0;
				set => Error.ThrowIfError(Group->SetLocked(value));
			}

			public unsafe OptionalContentState InitialState
			{
				get => (OptionalContentState)Group->GetInitialState();
				set => Error.ThrowIfError(Group->SetInitialState((int)value));
			}

			public unsafe ObjectId Id
			{
				get
				{
					var id = new ObjectId();
					if (IsEnabled)
						Group->GetObjectId(&id.mObject, &id.mGeneration);
					return id;
				}
			}

			public IEnumerator<Item> GetEnumerator()
			{
				int count = ChildCount();
				for (int i = 0; i < count; i++)
					yield return Child(i);
			}

			private unsafe int ChildCount() => m_pTree == null ? 0 : m_pTree->GetChildCount();

			private unsafe Item Child(int index) => new Item(mOwner, m_pTree->GetChild(index));

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}
	}

	public partial class Document
	{
		/// <summary>The document's layers, or null when it has none.</summary>
		public unsafe OptionalContent OptionalContent
		{
			get
			{
				if (mOptionalContent == null && m_pDocument != null)
				{
					CPdfOptionalContent* optionalContent = m_pDocument->GetOptionalContent();
					if (optionalContent != null)
						mOptionalContent = new OptionalContent(this, optionalContent);
				}
				GC.KeepAlive(this);
				return mOptionalContent;
			}
		}

		/// <summary>The page's label (its logical number, "iv" or "A-3"), or null when the document gives none.</summary>
		public unsafe string GetPageLabel(int page)
		{
			char* label = m_pDocument->GetPageLabel((uint)page);
			GC.KeepAlive(this);
			return label == null ? null : new string(label);
		}
	}
}
