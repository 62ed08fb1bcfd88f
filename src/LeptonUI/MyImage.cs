/*
 * Resolves an image path to a file WPF can decode, then loads it as a frozen BitmapImage rotated
 * by the orientation value in its metadata. JpgFile picks either the original path or a temporary
 * file from FileConverter. Bitmap passes that path to LoadBitmap, which checks a single-entry
 * cache shared by every instance before decoding.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;
using LeptonUI.Strings;
using LeptonUI.Runtime;
using WinLep;
using System.Runtime.CompilerServices;


namespace LeptonUI
{
	public class MyImage
	{
		/// <summary>
		/// Shared by all instances and holds one entry, so loading A, then B, then A again decodes
		/// A twice.
		/// </summary>
		private static BitmapImage cachedBitmap;
		private static string cachedPath;
		private string originalFile;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MyImage(string file)
		{
			Bootstrap.Initialize();
			originalFile = file;
		}
		public string OriginalFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return originalFile;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				originalFile = value;
			}
		}
		public string JpgFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Only paths ending in the string-table suffix, compared case-insensitively, go
				// through conversion; any other path is returned unchanged.
				if (originalFile.EndsWith(StringTable.Get(1820), StringComparison.InvariantCultureIgnoreCase))
				{
					string jpgFile;
					// An existing temporary file is reused, so repeated reads skip
					// DecompressToTempFile.
					if (File.Exists(FileConverter.GetTempFilePath(originalFile)))
					{
						jpgFile = FileConverter.GetTempFilePath(originalFile);
					}
					else
					{
						jpgFile = FileConverter.DecompressToTempFile(originalFile);
					}
					return jpgFile;
				}
				return originalFile;
			}
		}
		public BitmapImage Bitmap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string jpgFile = JpgFile;
				return LoadBitmap(jpgFile);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BitmapImage LoadBitmap(string path)
		{
			// A hit needs both an equal path and a stored bitmap.
			if (cachedPath == path && cachedBitmap != null)
			{
				return cachedBitmap;
			}
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			try
			{
				// DelayCreation reads only the first frame's metadata, from a stream closed right
				// after, so the file isn't held open. A missing orientation value keeps 1, which gets
				// no rotation.
				object orientationValue;
				using (var stream = File.OpenRead(path))
				{
					orientationValue = (BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0].Metadata as BitmapMetadata).GetQuery(StringTable.Get(1832));
				}
				int orientation = 1;
				if (orientationValue != null)
				{
					orientation = int.Parse(orientationValue.ToString());
				}
				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				// OnLoad decodes the whole image during EndInit, so the file is not kept open
				// afterwards.
				bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapImage.CreateOptions = BitmapCreateOptions.None;
				bitmapImage.UriSource = new Uri(path);
				// Rotation takes effect only when set between BeginInit and EndInit.
				ApplyOrientation(bitmapImage, orientation);
				bitmapImage.EndInit();
				// Freezing makes the cached bitmap read-only and usable from other threads.
				bitmapImage.Freeze();
				stopwatch.Stop();
				cachedBitmap = bitmapImage;
				cachedPath = path;
				Console.WriteLine(StringTable.Get(1886), stopwatch.Elapsed);
				return bitmapImage;
			}
			catch
			{
				// Any failure, such as a missing file or an orientation value that is not an
				// integer, returns null and leaves the cache unchanged.
				return null;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyOrientation(BitmapImage image, int orientation)
		{
			// Orientation 3 or 4 turns the bitmap 180 degrees, 5 or 6 turns it 90, and 7 or 8
			// turns it 270; any other value leaves it unrotated.
			switch (orientation)
			{
			default:
				return;
			case 3:
			case 4:
				image.Rotation = Rotation.Rotate180;
				break;
			case 5:
			case 6:
				image.Rotation = Rotation.Rotate90;
				break;
			case 7:
				image.Rotation = Rotation.Rotate270;
				break;
			case 8:
				image.Rotation = Rotation.Rotate270;
				break;
			}
		}
	}
}
