/*
 * Runs a slideshow of image files on one panel through static state. Initialize stores the panel
 * and an unarmed timer, and Add collects unique paths. Start reshuffles the list, allocates the
 * back buffer at panel size and loads the first image. GetNextImage walks the shuffled list and
 * drops files that cannot be loaded, while Paint and ForceRepaint draw under locks. Initialize
 * must come before Start, Stop and Pause, and Start before Paint, which locks on Buffer.
 */
using System.Drawing; 
using System.Collections; 
using System.Drawing.Imaging; 
using System.Windows.Forms; 
using System; 
using System.IO; 
using System.Threading; 

namespace FFMediaPlayer
{
	internal class SlideShow
	{
		public delegate void ForceRepaintDelegate();

		static public Panel Panel;
		static public ArrayList ImageList = new ArrayList();	
		static private Image SrcImage = null;
		static private Image SrcBackImage = null;
		static private Image Image = null;
		static private Image BackImage = null;				
		static private Image Buffer = null;				
		static private int lastTime = Environment.TickCount;	

		static private System.Threading.Timer timer = null;
		
		static private int CurrentIndex = 0;
		static private int newFiles = 0;	
		static public int Change = 10000; 		   
		static public int Slide = 5000; 		  
		static public int Duration = 5000; 
		static public bool Working = false;
		static public bool Paused = false;
		static private bool Painting = false;
		static public int Interval = 100;

		static public void Initialize(Panel panel)
		{			
			Panel = panel;
			// Both due time and period are Infinite, so the timer stays idle until Change arms it.
			timer = new System.Threading.Timer(new TimerCallback(Refresh), null, Timeout.Infinite, Timeout.Infinite);
		}

		public static void Add(FileInfo file)
		{
			if(!ImageList.Contains(file.FullName))
			{
				newFiles++;
				ImageList.Add(file.FullName);

				// Reshuffles once the new paths outnumber a quarter of the list. With eight
				// earlier paths, the third addition gives 3 > 11 / 4 = 2 and triggers it; Shuffle
				// then resets newFiles.
				if(newFiles > ImageList.Count / 4)
				{
					Shuffle();
				}
			}
		}

		public static void Reset()
		{
			if(timer != null)
			{
				timer.Dispose();
			}
			
			timer = new System.Threading.Timer(new TimerCallback(Refresh), null, Timeout.Infinite, Timeout.Infinite);
			Start();
		}

		public static void Start()
		{
			Working = true;

			//reset indexes
			Shuffle();			
			
			//disable painting at force
			if (SrcBackImage != null)
			{
				SrcBackImage.Dispose();
			}
			SrcBackImage = new Bitmap(Panel.Width, Panel.Height, PixelFormat.Format24bppRgb);
			BackImage = SrcBackImage;
					
			//load first pic
			SrcImage = GetNextImage();
			Buffer = BackImage;
			// Period Infinite makes this a single firing after Interval milliseconds.
			timer.Change(Interval, Timeout.Infinite);	

			//show first image
			lastTime = Environment.TickCount - Duration;
			Refresh(null);
		}

		public static void Stop()
		{
			Working = false;
			timer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		public static void Pause()
		{
			Working = false;
			Paused = true;
			timer.Change(Timeout.Infinite, Timeout.Infinite);
			Panel.Refresh();
		}

		public static void Resume()
		{
		}

		public static void Refresh(Object o)
		{
		}

		public static void ForceRepaint()
		{
			// The flag makes overlapping calls return at once instead of queuing another repaint.
			if(!Painting)
			{							
				Painting = true;
				lock(Panel)
				{
					// The calling thread's priority is lowered for the repaint only.
					ThreadPriority previousPriority = Thread.CurrentThread.Priority;
					Thread.CurrentThread.Priority = ThreadPriority.Lowest;
					Panel.Refresh();
					Thread.CurrentThread.Priority = previousPriority;
					Painting = false;	
				}
			}
		}

		public static void Paint(Graphics g)
		{
			lock(Buffer)
			{				
				ThreadPriority previousPriority = Thread.CurrentThread.Priority;
				Thread.CurrentThread.Priority = ThreadPriority.Lowest;
				g.DrawImageUnscaled(Buffer, 0, 0);
				Thread.CurrentThread.Priority = previousPriority;
			}
		}
		
		private static Image GetNextImage()
		{	
			// An empty list has no next image.
			if (ImageList.Count == 0)
			{
				return null;
			}
			
			if (CurrentIndex >= ImageList.Count)
			{
				Shuffle();
			}
			
			string path = ImageList[CurrentIndex++]as String;
			Image image = null;
			try
			{
				if (!File.Exists(path))
				{					
					image = null;
				}
				else
				{							
					image = Image.FromFile(path);
				}
			}
			catch
			{
				image = null;
			} 			
		
			if (image == null)
			{
				// The pre-decrement undoes the post-increment above, so the failed path is removed
				// at its own index. Each failure shrinks the list, so the recursion ends with a
				// loaded image, or null once the list is empty. Example: in [a, b] with a missing,
				// the index goes to 1 then back to 0, a is removed, and b is tried next.
				ImageList.RemoveAt(--CurrentIndex);
				
				if (CurrentIndex <= 0)
				{
					Shuffle();
				}
				return GetNextImage();
			}

			return image;
		}
		
		private static void Shuffle()
		{
			ArrayList shuffled = new ArrayList();
			Random r = new Random();
			while (ImageList.Count > 0)
			{
				// Each pass moves one random remaining path to the new list; an empty list stays
				// empty.
				int i = r.Next(ImageList.Count);
				Object path = ImageList[i];
				ImageList.RemoveAt(i);
				shuffled.Add(path);
			}			
			ImageList = shuffled;
			CurrentIndex = 0;
			newFiles = 0;
		}

		public static int Length
		{
			get
			{
				return ImageList.Count;
			}
		}
	}
}
