using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiraLor.Controls;

namespace PowerPoint
{
    /// <summary>A slide of the thumbnails pane: its index (ItemID), number and picture.</summary>
    public sealed class SlideInfoWin : ThumbnailInfoViewModel<int>
    {
    }

    /// <summary>
    /// The thumbnails pane's slides (IViewModelThumbnails.SlideThumbnailManager): one picture a slide, drawn by the
    /// engine, made again when the view model reloads them (the slides added, deleted, moved, another presentation)
    /// and drawn again when one changes.
    /// </summary>
    public class SlideThumbnailManager
    {
        private const int ThumbnailWidth = 160;

        private readonly IViewModelThumbnails viewModel;

        public SlideThumbnailManager(IViewModelThumbnails viewModel)
        {
            this.viewModel = viewModel;
            viewModel.ThumbnailChanged += (s, idx) => Redraw(idx);
            viewModel.SlideHiddenChanged += (s, idx) => Redraw(idx);
        }

        public ObservableCollection<SlideInfoWin> Thumbnails { get; } = new ObservableCollection<SlideInfoWin>();

        /// <summary>Makes the thumbnails of all the slides of the presentation (none when no presentation is loaded).</summary>
        public void Reload()
        {
            Thumbnails.Clear();
            for (int idx = 0; idx < viewModel.SlideCount; idx++)
            {
                Thumbnails.Add(new SlideInfoWin
                {
                    ItemID = idx,
                    Name = (idx + 1).ToString(),
                    AutomationId = $"Slide{idx + 1}Thumbnail",
                    Image = viewModel.DrawThumbnail(idx, ThumbnailWidth),
                });
            }
        }

        private void Redraw(int idx)
        {
            if (idx >= 0 && idx < Thumbnails.Count)
                Thumbnails[idx].Image = viewModel.DrawThumbnail(idx, ThumbnailWidth);
        }
    }
}
