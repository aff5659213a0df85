/*
 * Builds a standalone HTML page that plays a take's video under a custom control bar with a
 * play/pause button, elapsed and total time, and a seek slider. The take URL and the three
 * accessible labels are serialized to JSON in C# and embedded as script literals. The script wires
 * video events to the bar and posts media errors to the WebView2 host through postMessage.
 */
using System.Text.Json;

namespace MiraLor.Feedback
{
	/// <summary>
	/// The page behind the playback control, as a string.
	/// </summary>
	/// <remarks>
	/// The take URL goes in with a <c>JsonSerializer</c> call, not a string format, so nothing
	/// in it can escape the quoted literal.
	/// </remarks>
	internal static class FeedbackTakePage
	{
		public static string CreateHtml(string takeUrl, string playLabel, string pauseLabel, string positionLabel)
		{
			// Serializing yields a quoted, escaped JavaScript string literal, so a quote inside
			// the URL comes out backslash-escaped. A null URL becomes the bare literal null.
			string sourceLiteral = JsonSerializer.Serialize(takeUrl);
			// The anonymous object serializes with its lowercase member names, which the script
			// reads as labels.play, labels.pause and labels.position.
			string labels = JsonSerializer.Serialize(new
			{
				play = playLabel,
				pause = pauseLabel,
				position = positionLabel,
			});

			// In this interpolated verbatim string every literal brace and quote is doubled, so
			// only {labels} and {sourceLiteral} are substitutions. The seek range runs from 0 to
			// 1000. At 30 s of a 120 s video, played is 0.25, the slider sits at 250, and --played
			// at 25% colours the track up to that point. Scrubbing stops timeupdate from moving
			// the thumb under the pointer, and mmss turns 75 s into 1:15. The source is set last
			// so every handler is attached before loading starts.
			return $@"<!doctype html><meta charset=""utf-8"">
<style>
  html, body {{ margin: 0; height: 100%; background: #000; overflow: hidden;
    font-family: 'Segoe UI Variable', 'Segoe UI', sans-serif; color: #fff; }}
  #video {{ width: 100%; height: 100%; object-fit: contain; display: block; }}
  #bar {{ position: absolute; left: 0; right: 0; bottom: 0; height: 24px; box-sizing: border-box;
    display: flex; align-items: center; gap: 8px; padding: 0 12px; background: rgba(0,0,0,.73); }}
  #play {{ width: 16px; height: 16px; flex: none; padding: 0; border: 0; background: none;
    cursor: pointer; fill: #fff; }}
  .time {{ font-size: 11px; line-height: 1; white-space: nowrap; }}
  #seek {{ flex: 1; height: 12px; background: none; cursor: pointer; -webkit-appearance: none; }}
  #seek::-webkit-slider-runnable-track {{ height: 2px; border-radius: 1px;
    background: linear-gradient(to right, #038ff3 var(--played, 0%), #828487 var(--played, 0%)); }}
  #seek::-webkit-slider-thumb {{ width: 12px; height: 12px; margin-top: -5px; border-radius: 50%;
    background: #038ff3; -webkit-appearance: none; }}
</style>
<video id=""video"" preload=""metadata""></video>
<div id=""bar"">
  <button id=""play""><svg viewBox=""0 0 16 16"" width=""16"" height=""16""><path id=""glyph"" /></svg></button>
  <span class=""time"" id=""at"">0:00</span>
  <input id=""seek"" type=""range"" min=""0"" max=""1000"" value=""0"" />
  <span class=""time"" id=""length"">0:00</span>
</div>
<script>
  const labels = {labels};
  const video = document.getElementById('video');
  const button = document.getElementById('play');
  const seek = document.getElementById('seek');
  const at = document.getElementById('at');
  const length = document.getElementById('length');
  const glyph = document.getElementById('glyph');
  const play = 'M3 2 L14 8 L3 14 Z';
  const pause = 'M3 2 H6 V14 H3 Z M10 2 H13 V14 H10 Z';
  let scrubbing = false;
  const mmss = t => isFinite(t) ? Math.floor(t / 60) + ':' + String(Math.floor(t % 60)).padStart(2, '0') : '0:00';
  const show = paused => {{
    glyph.setAttribute('d', paused ? play : pause);
    button.setAttribute('aria-label', paused ? labels.play : labels.pause);
  }};

  show(true);
  seek.setAttribute('aria-label', labels.position);
  button.onclick = () => video.paused ? video.play() : video.pause();
  video.onplay = () => show(false);
  video.onpause = () => show(true);
  video.onloadedmetadata = () => length.textContent = mmss(video.duration);
  seek.onpointerdown = () => scrubbing = true;
  seek.onpointerup = () => scrubbing = false;
  video.ontimeupdate = () => {{
    at.textContent = mmss(video.currentTime);
    if (video.duration && !scrubbing) {{
      const played = video.currentTime / video.duration;
      seek.value = Math.round(played * 1000);
      seek.style.setProperty('--played', (played * 100) + '%');
    }}
  }};
  seek.oninput = () => {{ if (video.duration) {{ video.currentTime = seek.value / 1000 * video.duration; }} }};
  video.onerror = () => window.chrome.webview.postMessage(
    'The take could not be played: media error ' + (video.error ? video.error.code : 0) + '.');
  video.src = {sourceLiteral};
</script>";
		}
	}
}
