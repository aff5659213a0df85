/*
 * Exposes the shape effects of the current selection (glow, reflection, 3D rotation, shadow and
 * soft edges) as bindable values, preset galleries and commands, with every read and write going
 * through the implementer's effects editor. Getters return null when the selected shapes disagree
 * on a value. Setters go through one helper per effect, which wraps the base class's
 * SetShapeProperty and then raises change notifications for the values that may have moved. Preset
 * galleries are cached in static fields shared by all instances, with images rendered by the
 * editor or loaded from files. The glow gallery is rebuilt whenever the theme header palette
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.ResourceResolution;
using QuareFen.Wpf.Utils;
using commonDotNetWithSWIG.Descriptors;
using MiraLor.Utils;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls
{
	public class ShapeEffectsViewModel : ShapeSheetPropertiesViewModel<IEffectsEdit>
	{
		/// <summary>
		/// Number of glow presets built by Glows (1 to 24); Shadows also uses it as its preset
		/// count, giving shadow presets 0 to 23.
		/// </summary>
		private const int GLOW_PRESET_COUNT = 24;
		private const int GLOW_PRESET_IMAGE_SIZE = 32;
		/// <summary>
		/// Snapshot of the palette the cached glow presets were built for, compared with
		/// CurrentPalette on each Glows read; static, so shared by all instances.
		/// </summary>
		static IEnumerable<System.Windows.Media.Color> LastPalette = null;
		/// <summary>
		/// Glow presets for LastPalette, held as a deferred query, so each enumeration calls back
		/// into the editor of the instance that built it to render the images again.
		/// </summary>
		static IEnumerable<MSPresetGlow> LastPresets = null;
		static IEnumerable<MSPresetGlow> NO_GLOW = null;
		private const int REFLECTION_PRESET_IMAGE_SIZE = 32;
		private const string ShapeEffectsAction = "ShapeEffects";
		private const string ApplyShadowLabel = "Apply.Shadow";
		private const string ApplyReflectionLabel = "Apply.Reflection";
		private const string ApplyGlowLabel = "Apply.Glow";
		private const string ApplySoftEdgesLabel = "Apply.SoftEdges";
		private const string Apply3DRotationLabel = "Apply.3DRotation";
		private const int SHADOW_PRESET_IMAGE_SIZE = 32;
		private const int SOFTEDGES_PRESET_IMAGE_SIZE = 32;
		/// <summary>
		/// Localized format string that TextFor fills with a single size argument.
		/// </summary>
		private static readonly string Point = OfficeStrings.ShapeEdit_SoftEdgesPoint;

		/// <summary>
		/// Null when there is no implementer; the members below read through this, mostly with ?.
		/// and ?? so a missing editor yields false, null or -1.
		/// </summary>
		private DocumentLibrary.IShapeEffectsEditor EffectsEditor
		{
			get { return (this.Implementer != null) ? this.Implementer.EffectsEditor : null; }
		}

		/// <summary>
		/// Pixel edge of a glow preset image, scaled for DPI and truncated: at a scale factor of
		/// 1.5 it is 48, at 1.25 it is 40.
		/// </summary>
		private static int GlowPresetDpiSize
		{
			get { return (int)(GLOW_PRESET_IMAGE_SIZE * UIHelper.GetCurrentDPIScaleFactor()); }
		}

		/// <summary>
		/// Colors of the theme header palette, projected from the color items; Glows compares this
		/// with LastPalette to decide when to rebuild.
		/// </summary>
		private IEnumerable<System.Windows.Media.Color> CurrentPalette
		{
			get
			{
				return this.Implementer.ThemeColorsViewModel.HeaderPaletteColors
					.Select(ci => ci.Color);
			}
		}

		public bool CanSetGlow { get { return EffectsEditor?.canSetGlow() ?? false; } }

		public ColorItem GlowColor
		{
			get { return ToColorItem(EffectsEditor?.getGlowColor()); }
			// A null color is ignored; a non-null one is converted with ToDrawMLColor and
			// committed, which refreshes all glow values.
			set
			{
				if (value != null)
				{
					SetGlowProperty(() => EffectsEditor?.setGlowColor(ToDrawMLColor(value)), true);
				}
			}
		}

		public decimal? GlowSize
		{
			get
			{
                // Null tells the bound control that the selected shapes have different glow sizes,
                // so it can show no value.
                if (!(EffectsEditor?.selectionHasSameGlowSize() ?? false))
                    return null;
                return (decimal?)EffectsEditor?.getGlowSize();
			}
			set
			{
				// A null value falls back to 100; the change is not committed, so the wider
				// refresh happens only if the glow appears or disappears.
				SetGlowProperty(() =>
					EffectsEditor?.setGlowSize((float)(value ?? 100)), false);
			}
		}

		public decimal? GlowOpacity
		{
			get
			{
                // Opacity is reported only when all selected shapes share it, otherwise null.
                uint? opacity = (EffectsEditor?.selectionHasSameGlowColorOpacity() ?? false) ? EffectsEditor?.getGlowColorOpacity() : null;
                return (decimal?)opacity;
			}
			set
			{
				SetGlowProperty(() =>
					EffectsEditor?.setGlowColorOpacity((uint)(value ?? 100)), false);
			}
		}

		/// <summary>
		/// Reads hasGlow before and after the change. Dependent values are re-notified when the
		/// change is committed or toggled the glow, since that changes what the editor reports.
		/// SelectedMSGlow is re-notified after every change so the gallery selection follows edits.
		/// </summary>
		private void SetGlowProperty(System.Action setter, bool commit)
		{
			bool hadGlow = EffectsEditor?.hasGlow() ?? false;
			SetShapeProperty(setter, commit);
			bool hasGlow = EffectsEditor?.hasGlow() ?? false;
			if (commit || hadGlow != hasGlow)
			{
				NotifyPropertyChanged("GlowColor");
				NotifyPropertyChanged("GlowSize");
				NotifyPropertyChanged("GlowOpacity");
			}
            NotifyPropertyChanged("SelectedMSGlow");
		}

		public IEnumerable<MSPresetGlow> Glows
		{
			get
			{
				// Rebuilds when nothing is cached or the palette differs, so preset images follow
				// theme colors; ToList freezes the palette so the next comparison is against the
				// colors at build time, not a live query.
				if (LastPalette == null || !LastPalette.SequenceEqual(CurrentPalette) || LastPresets == null)
				{
					LastPalette = CurrentPalette.ToList();
					LastPresets = Enumerable
						.Range(1, GLOW_PRESET_COUNT)
						.Select(MSPresetGlowFromPresetPattern);
				}
				return LastPresets;
			}
		}

        private MSPresetGlow MSPresetGlowFromPresetPattern(int preset)
        {
            return new MSPresetGlow
            {
                Preset = preset,
                Image = CreateGlowPresetImage(preset, GlowPresetDpiSize, GlowPresetDpiSize),
                Text = TooltipFor(preset),
            };
        }

		/// <summary>
		/// Preset 0 gets the no-glow text; others get PtGlowFor(preset) and a variant index from 1
		/// to 6. Example: preset 9 gives 8 and (9 - 1) % 6 + 1 = 3; preset 12 gives 8 and 6. Glows
		/// passes only 1 to 24, so it never takes the first branch.
		/// </summary>
		static string TooltipFor(int preset)
		{
			if (preset == 0)
				return OfficeStrings.ShapeEdit_GlowPresetTooltipNoGlow;
			return string.Format(OfficeStrings.ShapeEdit_GlowPresetTooltipN, PtGlowFor(preset), (preset - 1) % 6 + 1);
		}

		/// <summary>
		/// Maps presets in bands of six: 1-6 to 5, 7-12 to 8, 13-18 to 11, and 19 upward to 18;
		/// values below 1 also land in the first band.
		/// </summary>
		static int PtGlowFor(int preset)
		{
			if (preset < 7)
				return 5;
			if (preset < 13)
				return 8;
			if (preset < 19)
				return 11;
			return 18;
		}

		/// <summary>
		/// Asks the editor to render the preset at the given pixel size and passes the result
		/// through DrawWrappedBitmap to get an ImageSource.
		/// </summary>
		public ImageSource CreateGlowPresetImage(int preset, int width, int height)
		{
			return (this.EffectsEditor?.createGlowPresetImage(preset, width, height)).DrawWrappedBitmap();
		}

		public MSPresetGlow SelectedMSGlow
		{
			// Each read builds a new object holding only the editor's selected preset number, or
			// -1 without an editor; image and text stay unset.
			get
			{
                return new MSPresetGlow
                    {
                        Preset = EffectsEditor?.getSelectedGlowPreset() ?? -1,
                    };
			}
			set
			{
                // Only a non-null value with a Preset number is applied, and the change is
                // committed.
                if (value?.Preset is int preset)
                {
                    SetGlowProperty(() => EffectsEditor?.setGlowPreset(preset), true);
                }
			}
		}

		private static int ReflectionPresetDpiSize
		{
			get { return (int)(REFLECTION_PRESET_IMAGE_SIZE * UIHelper.GetCurrentDPIScaleFactor()); }
		}

		public bool CanSetReflection { get { return EffectsEditor?.canSetReflection() ?? false; } }

		/// <summary>
		/// Blur can be edited only while the editor reports it enabled; SetReflectionProperty
		/// re-notifies this after a committed or toggling change.
		/// </summary>
		public bool CanSetReflectionBlur { get { return EffectsEditor?.getReflectionBlurEnabled() ?? false; } }

		public decimal? ReflectionSize
		{
			get {
                // Null when the selected shapes have different reflection sizes.
                uint? size = (EffectsEditor?.selectionHasSameReflectionSize() ?? false) ? EffectsEditor?.getReflectionSize() : null;
                return (decimal?)size;
			}
			set
			{
				// A null value falls back to 100 and the change is not committed.
				SetReflectionProperty(() =>
					EffectsEditor?.setReflectionSize((uint)(value ?? 100)), false);
			}
		}

		public decimal? ReflectionOpacity
		{
			get
			{
                uint? opacity = (EffectsEditor?.selectionHasSameReflectionOpacity() ?? false) ? EffectsEditor?.getReflectionOpacity() : null;
                return (decimal?)opacity;
			}
			set
			{
				SetReflectionProperty(() =>
					EffectsEditor?.setReflectionOpacity((uint)(value ?? 100)), false);
			}
		}

		public decimal? ReflectionBlur
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSameReflectionBlur() ?? false))
                    return null;
				return (decimal?)EffectsEditor?.getReflectionBlur();
			}
			set
			{
				SetReflectionProperty(() =>
					EffectsEditor?.setReflectionBlur((float)(value ?? 100)), false);
			}
		}

		public decimal? ReflectionDistance
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSameReflectionDistance() ?? false))
                    return null;
				return (decimal?)EffectsEditor?.getReflectionDistance();
			}
			set
			{
				SetReflectionProperty(() =>
					EffectsEditor?.setReflectionDistance((float)(value ?? 100)), false);
			}
		}

		/// <summary>
		/// Reflection presets 0 to 9, built on first read into a static list shared by all
		/// instances, with images from the editor of the instance that first read it.
		/// </summary>
		static IEnumerable<MSPresetReflection> REFLECTIONS = null;
		public IEnumerable<MSPresetReflection> Reflections
		{
			get
			{
				return REFLECTIONS ?? (REFLECTIONS = Enumerable
					.Range(0, 10)
					.Select(MSPresetReflectionFromPresetPattern)
					.ToList());
			}
		}

        /// <summary>
        /// Preset 0 alone, shown apart from the nine variations 1 to 9.
        /// </summary>
        public IEnumerable<MSPresetReflection> NoReflection
        {
            get
            {
                return this.Reflections.Take(1);
            }
        }

        public IEnumerable<MSPresetReflection> ReflectionVariations
        {
            get
            {
                return this.Reflections.Skip(1).Take(9);
            }
        }

        private MSPresetReflection MSPresetReflectionFromPresetPattern(int preset)
        {
            return new MSPresetReflection
            {
                Preset = preset,
                Image = CreateReflectionPresetImage(preset, ReflectionPresetDpiSize, ReflectionPresetDpiSize),
                Text = ShapeEditReflectionPresetDescriptor.GetDescription(preset),
            };
        }

		ImageSource CreateReflectionPresetImage(int preset, int width, int height)
		{
			return (this.EffectsEditor?.createReflectionPresetImage(preset, width, height)).DrawWrappedBitmap();
		}

        public MSPresetReflection SelectedMSReflection
        {
            get
            {
                return new MSPresetReflection
                    {
                        Preset = EffectsEditor?.getSelectedReflectionPreset() ?? -1,
                    };
            }
            set
            {
                if (value?.Preset is int preset)
                {
                    SetReflectionProperty(() => EffectsEditor?.setReflectionPreset(preset), true);
                }
            }
        }

		/// <summary>
		/// Uses the same before-and-after check as the glow helper, on hasReflection, and also
		/// refreshes CanSetReflectionBlur along with the reflection values.
		/// </summary>
		private void SetReflectionProperty(System.Action setter, bool commit)
		{
			bool hadReflection = EffectsEditor?.hasReflection() ?? false;
			SetShapeProperty(setter, commit);
			bool hasReflection = EffectsEditor?.hasReflection() ?? false;
			if (commit || hadReflection != hasReflection)
			{
				NotifyPropertyChanged("ReflectionOpacity");
				NotifyPropertyChanged("ReflectionSize");
				NotifyPropertyChanged("CanSetReflectionBlur");
				NotifyPropertyChanged("ReflectionBlur");
				NotifyPropertyChanged("ReflectionDistance");
			}
            this.NotifyPropertyChanged("SelectedMSReflection");
		}

		public bool CanSetRotation { get { return EffectsEditor?.canSet3d() ?? false; } }

		/// <summary>
		/// True when the selection has 3D or keep-text-flat is on for all shapes; a mixed
		/// KeepTextFlat (null) counts as false.
		/// </summary>
		public bool CanReset3D { get { return (EffectsEditor?.has3d() ?? false) || (KeepTextFlat ?? false); } }

		public bool CanSetPerspective { get { return EffectsEditor?.get3dPerspectiveEnabled() ?? false; } }

        public decimal? RotationX
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSame3dRotationX() ?? false))
                    return null;
                return (decimal?)EffectsEditor?.get3dRotationX();
			}
			// A null value falls back to 90 and the change is not committed.
			set { SetRotationProperty(() => EffectsEditor.set3dRotationX((float)(value ?? 90)), false); }
		}
        public decimal? RotationY
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSame3dRotationY() ?? false))
                    return null;
                return (decimal?)EffectsEditor?.get3dRotationY();
			}
			set { SetRotationProperty(() => EffectsEditor.set3dRotationY((float)(value ?? 90)), false); }
		}
        public decimal? RotationZ
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSame3dRotationZ() ?? false))
                    return null;
                return (decimal?)EffectsEditor?.get3dRotationZ();
			}
			set { SetRotationProperty(() => EffectsEditor.set3dRotationZ((float)(value ?? 90)), false); }
		}
        public decimal? Perspective
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSame3dPerspective() ?? false))
                    return null;
                return (decimal?)EffectsEditor?.get3dPerspective();
			}
			// A null value falls back to 0 and the change is not committed.
			set { SetRotationProperty(() => EffectsEditor.set3dPerspective((float)(value ?? 0)), false); }
		}

		public bool KeepTextFlatEnabled { get { return EffectsEditor?.get3dKeepTextFlatEnabled() ?? false; } }
		public bool CanEditTextFlat { get { return EffectsEditor?.canSet3dKeepTextFlat() ?? false; } }
		/// <summary>
		/// Null when the shapes disagree. Setting treats null as false and commits, so the whole 3D
		/// group is refreshed.
		/// </summary>
		public bool? KeepTextFlat
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSame3dKeepTextFlat() ?? false))
					return null;
				return EffectsEditor?.get3dKeepTextFlat() ?? false;
			}
			set { SetRotationProperty(() => EffectsEditor?.set3dKeepTextFlat(value ?? false), true); }
		}

		/// <summary>
		/// Wraps an editor action in a command that runs it through SetRotationProperty with commit
		/// set, so every rotation button refreshes all 3D values; the command parameter is ignored.
		/// </summary>
		private ICommand Set(System.Action a)
		{
			return new DelegateCommand(x => SetRotationProperty(a, true));
		}

		/// <summary>
		/// Each read returns a new command bound to the method of the editor present when the
		/// property is read, not when the command runs.
		/// </summary>
		public ICommand RotateLeft
		{
			get { return Set(EffectsEditor.rotateLeft); }
		}
		public ICommand RotateRight
		{
			get { return Set(EffectsEditor.rotateRight); }
		}
		public ICommand RotateUp
		{
			get { return Set(EffectsEditor.rotateUp); }
		}
		public ICommand RotateDown
		{
			get { return Set(EffectsEditor.rotateDown); }
		}

		public ICommand RotateClockwise
		{
			get { return Set(EffectsEditor.rotateClockwise); }
		}

		public ICommand RotateCounterclockwise
		{
			get { return Set(EffectsEditor.rotateCounterclockwise); }
		}
		public ICommand Reset3D
		{
			get { return Set(EffectsEditor.reset3d); }
		}

		public ICommand PerspectiveIncr
		{
			// Perspective is read when the command runs; mixed or missing counts as 0, and the
			// result is capped at 120. Example: 118 becomes 123, then 120; null becomes 5.
			get
			{
				return Set(() => EffectsEditor.set3dPerspective(Math.Min((float)((Perspective ?? 0) + 5), 120)));
			}
		}

		public ICommand PerspectiveDecr
		{
			// Lowers by 5 with a floor of 0: 3 becomes -2, then 0.
			get
			{
				return Set(() => EffectsEditor.set3dPerspective(Math.Max((float)((Perspective ?? 0) - 5), 0)));
			}
		}

		/// <summary>
		/// Rotation presets 0 to 21, cached statically; their images come from files, not from the
		/// editor.
		/// </summary>
		private static IEnumerable<MSPresetRotation> ROTATIONS = null;
		public IEnumerable<MSPresetRotation> Rotations
		{
			get
			{
				return ROTATIONS ?? (ROTATIONS = Enumerable
					.Range(0, 22)
					.Select(MSPresetRotationFromPresetPattern)
					.ToList());
			}
		}

		public IEnumerable<MSPresetRotation> NoRotation { get { return Rotations.Take(1); } }

		/// <summary>
		/// After the single preset 0, presets 1 to 10 form the parallel group and 11 to 21 the
		/// perspective group.
		/// </summary>
		public IEnumerable<MSPresetRotation> ParallelRotations { get { return Rotations.Skip(1).Take(10); } }

		public IEnumerable<MSPresetRotation> PerspectiveRotations { get { return Rotations.Skip(11).Take(11); } }

        private MSPresetRotation MSPresetRotationFromPresetPattern(int preset)
        {
            return new MSPresetRotation
            {
                Preset = preset,
                Image = CreateRotationPresetImage(preset),
                Text = ShapeEditRotationPresetDescriptor.GetDescription(preset),
            };
        }

		/// <summary>
		/// The preset number indexes the names array directly, so it must lie in 0 to 21. Entry 0
		/// is the no-rotation image, 1-10 are parallel and 11-21 perspective, matching the groups
		/// above.
		/// </summary>
		static ImageSource CreateRotationPresetImage(int preset)
		{
			string[] names = new string[]
			{
				"No_Rotation",
				"Isometric_Left_Down", "Isometric_Right_Up", "Isometric_Top_Up", "Isometric_Bottom_Down",
				"Off_Axis_1_Left", "Off_Axis_1_Right", "Off_Axis_1_Top",
				"Off_Axis_2_Left", "Off_Axis_2_Right", "Off_Axis_2_Top",

				"Perspective_Front",
				"Perspective_Left", "Perspective_Right", "Perspective_Below", "Perspective_Above",
				"Perspective_Relaxed_Moderately", "Perspective_Relaxed",
				"Perspective_Contrasting_Left", "Perspective_Contrasting_Right",
				"Perspective_Turned_Left_Tilted_Up", "Perspective_Turned_Right_Tilted_Up",
			};

			return DpiAwareImageTools.LoadImage(names[preset], "png");
		}

		public MSPresetRotation SelectedMSRotation
		{
			get
			{
                return new MSPresetRotation
                    {
                        Preset = EffectsEditor.getSelected3dPreset(),
                    };
			}
			set
			{
                if (value?.Preset is int preset)
                {
                    SetRotationProperty(() => EffectsEditor?.set3dPreset(preset), true);
                }
			}
		}

		/// <summary>
		/// Uses the same before-and-after check as the glow helper, on has3d; KeepTextFlat is
		/// refreshed too, since CanReset3D depends on it.
		/// </summary>
		private void SetRotationProperty(System.Action setter, bool commit)
		{
			bool had3D = EffectsEditor?.has3d() ?? false;
			SetShapeProperty(setter, commit);
			bool has3D = EffectsEditor?.has3d() ?? false;
			// When Commit, any updated 3D property (eg. Y) can change CanReset3d, CanSetPerspective, Perspective
			// to := their defaults.
			if (commit || had3D != has3D)
			{
				NotifyPropertyChanged("RotationX");
				NotifyPropertyChanged("RotationY");
				NotifyPropertyChanged("RotationZ");
				NotifyPropertyChanged("CanReset3D");
				NotifyPropertyChanged("CanSetPerspective");
				NotifyPropertyChanged("Perspective");
				NotifyPropertyChanged("KeepTextFlat");
			}
            this.NotifyPropertyChanged("SelectedMSRotation");
		}

		private static int ShadowPresetDpiSize
		{
			get { return (int)(SHADOW_PRESET_IMAGE_SIZE * UIHelper.GetCurrentDPIScaleFactor()); }
		}

		public bool CanSetShadow { get { return EffectsEditor?.canSetShadow() ?? false; } }
		/// <summary>
		/// Size and blur can be disabled for some shadows; while disabled, the ShadowSize and
		/// ShadowBlur getters return null.
		/// </summary>
		public bool CanSetShadowBlur { get { return EffectsEditor?.getShadowBlurEnabled() ?? false; } }
		public bool CanSetShadowSize { get { return EffectsEditor?.getShadowSizeEnabled() ?? false; } }

		public ColorItem ShadowColor
		{
			get
			{
				return ToColorItem(EffectsEditor?.getShadowColor());
			}
			set
			{
				if (value != null)
				{
					SetShadowProperty(() => EffectsEditor?.setShadowColor(ToDrawMLColor(value)), true);
				}
			}
		}

		public decimal? ShadowSize
		{
			get
			{
                // Null when size is disabled or differs across the selection.
                uint? size = (CanSetShadowSize && (EffectsEditor?.selectionHasSameShadowSize() ?? false))
                    ? EffectsEditor?.getShadowSize() : null;
                return (decimal?)size;
			}
			set
			{
				SetShadowProperty(() =>
					EffectsEditor?.setShadowSize((uint)(value ?? 100)), false);
			}
		}

		public decimal? ShadowOpacity
		{
			get
			{
                uint? opacity = (EffectsEditor?.selectionHasSameShadowColorOpacity() ?? false)
					? EffectsEditor?.getShadowColorOpacity()
					: null;
                return (decimal?)opacity;
			}
			set
			{
				SetShadowProperty(() =>
					EffectsEditor?.setShadowColorOpacity((uint)(value ?? 100)), false);
			}
		}

		public decimal? ShadowBlur
		{
			get
			{
				// Null when blur is disabled or differs across the selection.
				if (!(CanSetShadowBlur && (EffectsEditor?.selectionHasSameShadowBlur() ?? false)))
					return null;
				return (decimal?)EffectsEditor?.getShadowBlur();
			}
			set
			{
				SetShadowProperty(() =>
					EffectsEditor?.setShadowBlur((float)(value ?? 100)), false);
			}
		}

		public decimal? ShadowDistance
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSameShadowDistance() ?? false))
                    return null;
				return (decimal?)EffectsEditor?.getShadowDistance();
			}
			set
			{
				SetShadowProperty(() =>
					EffectsEditor?.setShadowDistance((float)(value ?? 100)), false);
			}
		}

		public decimal? ShadowAngle
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSameShadowAngle() ?? false))
                    return null;
				return (decimal?)EffectsEditor?.getShadowAngle();
			}
			set
			{
				// A null value falls back to 45 and the change is not committed.
				SetShadowProperty(() =>
					EffectsEditor.setShadowAngle((float)(value ?? 45)), false);
			}
		}

		/// <summary>
		/// Shadow presets 0 to 23, counted with GLOW_PRESET_COUNT: 1 none + 9 outer + 9 inner + 5
		/// perspective = 24.
		/// </summary>
		private static IEnumerable<MSPresetShadow> SHADOWS = null;
		public IEnumerable<MSPresetShadow> Shadows
		{
			get
			{
				// Read into a local so the value returned is the one checked or built here, even
				// if the static field is reassigned meanwhile.
				var result = SHADOWS;
				if (result == null)
					SHADOWS = result = Enumerable
						.Range(0, GLOW_PRESET_COUNT)
						.Select(MSPresetShadowFromPresetPattern)
						.ToList();
				return result;
			}
		}

		public IEnumerable<MSPresetShadow> NoShadow { get { return Shadows.Take(1); } }

		public IEnumerable<MSPresetShadow> OuterShadows { get { return Shadows.Skip(1).Take(9); } }

		/// <summary>
		/// Presets 10 to 18; PerspectiveShadows takes the remaining 19 to 23.
		/// </summary>
		public IEnumerable<MSPresetShadow> InnerShadows { get { return Shadows.Skip(10).Take(9); } }

		public IEnumerable<MSPresetShadow> PerspectiveShadows { get { return Shadows.Skip(19).Take(5); } }

        private MSPresetShadow MSPresetShadowFromPresetPattern(int preset)
        {
            return new MSPresetShadow
            {
                Preset = preset,
                Image = CreateShadowPresetImage(preset, ShadowPresetDpiSize, ShadowPresetDpiSize),
                Text = ShapeEditShadowPresetDescriptor.GetDescription(preset),
            };
        }

		public ImageSource CreateShadowPresetImage(int preset, int width, int height)
		{
			return (this.EffectsEditor?.createShadowPresetImage(preset, width, height)).DrawWrappedBitmap();
		}

        public MSPresetShadow SelectedMSShadow
        {
            get
            {
                return new MSPresetShadow
                    {
                        Preset = EffectsEditor?.getSelectedShadowPreset() ?? -1,
                    };
            }
            set
            {
                if (value?.Preset is int preset)
                {
                    SetShadowProperty(() => EffectsEditor?.setShadowPreset(preset), true);
                }
            }
        }

		/// <summary>
		/// Uses the same before-and-after check on hasShadow, and also refreshes CanSetShadowSize
		/// and CanSetShadowBlur, which gate the size and blur getters.
		/// </summary>
		private void SetShadowProperty(System.Action setter, bool commit)
		{
			bool hadShadow = EffectsEditor?.hasShadow() ?? false;
			SetShapeProperty(setter, commit);
			bool hasShadow = EffectsEditor?.hasShadow() ?? false;
			if (commit || hadShadow != hasShadow)
			{
				NotifyPropertyChanged("ShadowColor");
				NotifyPropertyChanged("ShadowOpacity");
				NotifyPropertyChanged("CanSetShadowSize");
				NotifyPropertyChanged("ShadowSize");
				NotifyPropertyChanged("CanSetShadowBlur");
				NotifyPropertyChanged("ShadowBlur");
				NotifyPropertyChanged("ShadowDistance");
				NotifyPropertyChanged("ShadowAngle");
			}
            this.NotifyPropertyChanged("SelectedMSShadow");
		}

		/// <summary>
		/// No state is copied here; EffectsEditor reads Implementer on every access.
		/// </summary>
		public ShapeEffectsViewModel(IEffectsEdit implementer)
				: base(implementer)
		{
		}

		private static int SoftEdgesPresetDpiSize
		{
			get { return (int)(SOFTEDGES_PRESET_IMAGE_SIZE * UIHelper.GetCurrentDPIScaleFactor()); }
		}

		public bool CanSetSoftEdges { get { return EffectsEditor?.canSetSoftEdges() ?? false; } }

		public decimal? SoftEdgesSize
		{
			get
			{
                if (!(EffectsEditor?.selectionHasSameSoftEdgesSize() ?? false))
					return null;
				return (decimal?)EffectsEditor?.getSoftEdgesSize();
			}
			set
			{
				// A null value falls back to 0 and the change is not committed.
				SetSoftEdgesProperty(() =>
					EffectsEditor?.setSoftEdgesSize((float)(value ?? 0)), false);
			}
		}

		/// <summary>
		/// Soft-edge presets 0 to 6, cached statically like the other galleries.
		/// </summary>
		private static IEnumerable<MSPresetSoftEdges> SOFTEDGES = null;
		public IEnumerable<MSPresetSoftEdges> SoftEdges
		{
			get
			{
				var result = SOFTEDGES;
				if (result == null)
					SOFTEDGES = result = Enumerable
						.Range(0, 7)
						.Select(MSPresetSoftEdgesFromPresetPattern)
						.ToList();
				return result;
			}
		}

		private MSPresetSoftEdges MSPresetSoftEdgesFromPresetPattern(int preset)
		{
			return new MSPresetSoftEdges
			{
				Preset = preset,
				Image = CreateSoftEdgesPresetImage(preset, SoftEdgesPresetDpiSize, SoftEdgesPresetDpiSize),
				Text = TextFor(preset),
			};
		}

		/// <summary>
		/// Preset 0 gets the no-soft-edges text; presets 1 to 6 fill Point with 1, 2.5, 5, 10, 25
		/// and 50; any other number gets an empty string.
		/// </summary>
		private static string TextFor(int preset)
		{
			switch (preset)
			{
				case 6: return string.Format(Point, 50);
				case 5: return string.Format(Point, 25);
				case 4: return string.Format(Point, 10);
				case 3: return string.Format(Point, 5);
				case 2: return string.Format(Point, 2.5);
				case 1: return string.Format(Point, 1);
				case 0: return OfficeStrings.ShapeEdit_NoSoftEdges;
				default: return string.Empty;
			}
		}

		ImageSource CreateSoftEdgesPresetImage(int preset, int width, int height)
		{
			return (this.EffectsEditor?.createSoftEdgesPresetImage(preset, width, height)).DrawWrappedBitmap();
		}

		public MSPresetSoftEdges SelectedMSSoftEdges
		{
			get
			{
                return new MSPresetSoftEdges
                    {
                        Preset = EffectsEditor?.getSelectedSoftEdgesPreset() ?? -1,
                    };
			}
			set
			{
                if (value?.Preset is int preset)
                {
                    SetSoftEdgesProperty(() => EffectsEditor?.setSoftEdgesPreset(preset), true);
                }
			}
		}

		/// <summary>
		/// Only SoftEdgesSize depends on the effect state, so it is the only value refreshed
		/// besides the selected preset.
		/// </summary>
		private void SetSoftEdgesProperty(System.Action setter, bool commit)
		{
			bool hadSoftEdges = EffectsEditor?.hasSoftEdges() ?? false;
			SetShapeProperty(setter, commit);
			bool hasSoftEdges = EffectsEditor?.hasSoftEdges() ?? false;
			if (commit || hadSoftEdges != hasSoftEdges)
			{
				NotifyPropertyChanged("SoftEdgesSize");
			}
            this.NotifyPropertyChanged("SelectedMSSoftEdges");
		}
	}
}
