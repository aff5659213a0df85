/*
 * Declares a fixed-size 48-byte native-layout struct whose copy helper hands the work to a native
 * routine, plus three managed data holders for imported formula errors, pivot sort settings and
 * pivot date grouping settings. The holder classes only store and return what callers set, with no
 * validation or defaults beyond the language's zero and null values.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using quarefen.excel;


namespace quarefen.excel
{
	/// <summary>
	/// Size = 48 fixes the layout at 48 bytes although only one 8-byte field is declared, so the
	/// remaining 40 bytes are opaque to managed code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct NumberFormatUIData
	{
		/// <summary>
		/// A null destination makes the call a no-op; source is not checked here.
		/// </summary>
		[SpecialName]
		public static unsafe void CopyFrom(NumberFormatUIData* destination, NumberFormatUIData* source)
		{
			if (destination != null)
			{
				// Native copy from source into destination; both must point to full 48-byte records.
				Module1.cmm(destination, source);
			}
		}

		/// <summary>
		/// The only declared field; it occupies the struct's first 8 bytes.
		/// </summary>
		private long reserved;
	}
}

namespace ExcelLibInterop
{
	/// <summary>
	/// Every property passes straight through to its field, so null strings and any ulong value are
	/// accepted.
	/// </summary>
	public class ImportedFormulaErrorInfo
	{
		private ulong formulaId;

		private EWrongFormulaType errorType;

		private string formula;

		private string location;

		public ulong FormulaId
		{
			get
			{
				return this.formulaId;
			}
			set
			{
				this.formulaId = value;
			}
		}

		public EWrongFormulaType ErrorType
		{
			get
			{
				return this.errorType;
			}
			set
			{
				this.errorType = value;
			}
		}

		public string Formula
		{
			get
			{
				return this.formula;
			}
			set
			{
				this.formula = value;
			}
		}

		public string Location
		{
			get
			{
				return this.location;
			}
			set
			{
				this.location = value;
			}
		}
	}

	/// <summary>
	/// The field indices are stored as given, with no range check.
	/// </summary>
	public class PivotSortOptions
	{
		private int pivotField;

		private int dataField;

		private PivotSortType sortType;

		public int PivotField
		{
			get
			{
				return this.pivotField;
			}
			set
			{
				this.pivotField = value;
			}
		}

		public int DataField
		{
			get
			{
				return this.dataField;
			}
			set
			{
				this.dataField = value;
			}
		}

		public PivotSortType SortType
		{
			get
			{
				return this.sortType;
			}
			set
			{
				this.sortType = value;
			}
		}
	}

	public class PivotDateGroupOptions
	{
		private int baseFieldId;

		private string startDate;

		private string endDate;

		private bool isAutoStartDate;

		private bool isAutoEndDate;

		private double groupInterval;

		/// <summary>
		/// Both lists are kept by reference, so later changes through either the caller's reference
		/// or the property are visible to the other; each stays null until assigned.
		/// </summary>
		private List<int> fieldGroupIndices;

		private List<PivotGroupByPart> groupingParts;

		public int BaseFieldId
		{
			get
			{
				return this.baseFieldId;
			}
			set
			{
				this.baseFieldId = value;
			}
		}

		public string StartDate
		{
			get
			{
				return this.startDate;
			}
			set
			{
				this.startDate = value;
			}
		}

		public string EndDate
		{
			get
			{
				return this.endDate;
			}
			set
			{
				this.endDate = value;
			}
		}

		public bool IsAutoStartDate
		{
			// U1 marshals the bool as a single byte instead of the default 4-byte form.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isAutoStartDate;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.isAutoStartDate = value;
			}
		}

		public bool IsAutoEndDate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isAutoEndDate;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.isAutoEndDate = value;
			}
		}

		public double GroupInterval
		{
			get
			{
				return this.groupInterval;
			}
			set
			{
				this.groupInterval = value;
			}
		}

		public List<int> FieldGroupIndices
		{
			get
			{
				return this.fieldGroupIndices;
			}
			set
			{
				this.fieldGroupIndices = value;
			}
		}

		public List<PivotGroupByPart> GroupingParts
		{
			get
			{
				return this.groupingParts;
			}
			set
			{
				this.groupingParts = value;
			}
		}

	}
}
