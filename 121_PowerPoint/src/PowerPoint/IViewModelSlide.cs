/*
 * Slide view-model contract that adds slide work to the base, text, freeform, animation and table
 * interfaces. It covers drawing slide layers, hit testing, frame and handle queries, shape
 * editing, z-order, clipboard, media insertion, backgrounds, interactive shape insertion and
 * cropping.
 */
using System;
using DocumentLibrary;
using MiraLor.Input;
using OnlineImageSearch;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace PowerPoint
{
	public interface IViewModelSlide : IViewModelBase, IViewModelText, ITextEditor, IViewModelHyperlink, IViewModelFindReplace, IViewModelSpellcheck, IViewModelFreeform, IViewModelAnimations, IViewModelTables
	{
		event EventHandler OnBeginChanges;
		event EventHandler OnEndChanges;
		event System.EventHandler CropStarted;
		event System.EventHandler CropEnded;

		event EventHandler ShapeGeometryChanged;

		/// <summary>
		/// Each draw method takes a pixel size, a viewport in slide space and a previously returned
		/// ImageSource passed as cache.
		/// </summary>
		ImageSource DrawSlide(Size pixelSize, Rect slideViewport, ImageSource cache);
		ImageSource DrawSelectedShapes(Size pixelSize, Rect slideViewport, ImageSource cache);
		ImageSource DrawInsertedShape(Size pixelSize, Rect slideViewport, ImageSource cache);

		void Select(RectF rect);

		IEnumerable<PointF> GetAdjustmentHandles();
		IEnumerable<PointF> GetTextAdjustmentHandles();
		(RectF, Matrix3) GetSelectionFrame(int selIdx);
		(RectF, Matrix3) GetCropFrame();
		RectF GetShapeFrame(ShapeIdType shapeId);

		/// <summary>
		/// BeginChanges and CommitChanges are declared as a pair, and the IsPerforming properties
		/// report whether a change session is active.
		/// </summary>
		void BeginChanges();
		bool IsPerformingChanges { get; }
		bool IsPerformingSlideChanges { get; }
		void CommitChanges();

		void ResizeShape(Point anchor, int selIdx, Point offset, bool keepAspect);
		void ResizeCrop(Point anchor, Point offset);
		void ApplyAdjustmentHandle(int idx, Point offset);
		void ApplyTextAdjustmentHandle(int idx, Point offset);
		void ChangeSelectedShapePosition(Point offset);
		void RotateSelectedShapes(Point positionInModel, int selIdx);

		/// <summary>
		/// Cut, copy and duplicate each have a Can property that matches a command below, but
		/// DeleteShape has none.
		/// </summary>
		bool CanCutShape { get; }
		bool CanCopyShape { get; }
		bool CanDuplicateShapes { get; }

		void CutShape();
		void CopyShape();
		void DeleteShape();
		void DuplicateShapes();

		double Zoom { get; set; }

		void SaveAsPicture(string fileName);
		void InsertPicture();
		void InsertVideo();
		void InsertPicture(string imagePath);
		void InsertPicture(string imagePath, string MIME);
		void InsertOnlinePictures(IEnumerable<ImageResult> images);

		/// <summary>
		/// Each z-order command below has a Can property here; SelectionIndex and PastePicture sit
		/// among these commands but have no Can property.
		/// </summary>
		bool CanSendToBack { get; }
		bool CanBringToFront { get; }
		bool CanSendBackward { get; }
		bool CanBringForward { get; }

		void SendToBack();
		int SelectionIndex(ShapeIdType shapeId);
		void BringToFront();
		void SendBackward();
		void BringForward();
		void PastePicture();

		bool CanGroup { get; }
		void Group();
		bool CanUngroup { get; }
		void Ungroup();

		void InsertPictureInSelectedShape();
		bool InsertPictureInShape(Point point, string imagePath);
		bool TryInsertPictureInPlaceholder();
		void InsertHyperlink(ViewModelHyperlink vm);
		bool IsEditingPicture { get; }

		bool CanEditSlide { get; }
		bool CanStartSlideshow { get; }
		bool CanPlayTransition { get; }
		bool SelectedShapeHasVideo { get; }
		bool SelectedShapeHasAudio { get; }
		MediaSource SelectedMediaURL { get; }

		bool IsLineOrArrow(ShapeIdType shapeId);
		bool IsRotatable(ShapeIdType shapeId);

		void SlideHit(System.Windows.Point point, int hitCount, bool multiSelection);

		bool IsInsideTable { get; }
		bool IsOverSameShapeGroup(Point modelPoint);
		void SetBackgroundPicture();
		void PasteBackgroundPicture();
		void ApplySlideBackgroundToAll();
		void ResetSlideBackground();
		bool CanResetSlideBackground { get; }

		/// <summary>
		/// Inserting a shape is split into a begin call with a start point, resize calls with
		/// offsets, and EndInsertShape.
		/// </summary>
		void BeginInsertShape(ShapeType type, PointF startPoint);
		void BeginInsertTextBox(PointF startPoint);
		void ResizeInsertShape(PointF offset, bool keepAspectRatio);
		void EndInsertShape();
		bool IsInsideShapeGroup { get; }
		bool IsSelectedShapeGroup(int selIdx);

		/// <summary>
		/// ToggleCrop switches crop mode, IsCrop reports it, and cropping has its own draw method.
		/// </summary>
		void ToggleCrop();
		bool IsCrop { get; }
		bool IsOverCropArea(Point point);
		ImageSource DrawCrop(Size pixelSize, Rect slideViewport, ImageSource cache);
		bool CanCrop { get; }
		bool CanCropToShape { get; }
		void CropToFill();
		void CropToFit();
		ShapeIdType SelectedShapeId { get; }

		void RefreshTextResultsInShape();
	}
}
