/*
 * Holds random checks tied to licensing. Execute1 tests a click point against a random square on
 * the screen's working area, and Execute2 compares a repaint count with a random number; each hit
 * then asks AddedCondition for a further one-in-n draw. Banner shows the about dialog modally with
 * the owner's licensed flag cleared, and TimerCrackOnTick stops its timer before calling Banner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norritia.Flow
{
	//=======
	// CRACK
	//=======
	internal class AntiCrack 
	{
		private const int MIN_TEMPO = 3*1000;
		private const int MAX_TEMPO = 30*1000;                                       
		/// <summary>
		/// Execute2 draws from rand.Next(MIN_COUNT, MAX_COUNT), whose upper bound is exclusive, so
		/// the drawn count is 10 to 59.
		/// </summary>
		private const int MIN_COUNT = 10;
		private const int MAX_COUNT = 60;
		private const int AREA_SIZE = 100;
                          
		private AddFlow af;
		private string licenseKey;
		private bool active;   
		private Random rand = new Random();
		private Timer timerCrack;
	   
		//=======
		// CRACK 	                             
		//=======
		internal AntiCrack(AddFlow af)
		{  
			active = true;
		}

		internal bool Active
		{
			get{return active;}
		}
                                                                                    
		//=======
		// CRACK 	                             
		//=======
		internal void Execute1(PointF pt)
		{       
			// Pick up an arbitrary area of AREA_SIZE within the working area
			// of the screen and test the added condition
			// if the mouse click point is within that area
			int x = rand.Next(0, SystemInformation.WorkingArea.Width);
			// x and y fall in [0, width) and [0, height), so the square can reach past the working
			// area. For example, with a width of 1920 and x = 1900 its right edge is at 2000.
			int y = rand.Next(0, SystemInformation.WorkingArea.Height);
			RectangleF rect= new RectangleF(x, y, AREA_SIZE, AREA_SIZE);
			if(rect.Contains(pt))
			{                   
				AddedCondition(3);
			}
		}                              
		  
		//=======
		// CRACK 	                             
		//=======
		internal void Execute2(int count)
		{      
			//  Pick up the arbitrary number of repainting
			if(count==rand.Next(MIN_COUNT, MAX_COUNT))
			{                   
				AddedCondition(3);
			}                                         	     
		}
        
		//=======
		// CRACK 	                             
		//=======
		private bool AdditionalRulesFulfiled()
		{
			// Needs a key of at least five characters; a shorter key makes Substring throw
			// ArgumentOutOfRangeException.
			return licenseKey.Substring(0, 1) == "A" && licenseKey.Substring(4, 1) == "p"; 
		}
                                                                              
		//=======  
		// CRACK	                            
		//=======
		private void Banner()
		{
			// ShowDialog blocks until the dialog closes, so the flag stays false only while it is
			// open; afterwards it is set to true whatever it was before.
			af.licensed = false;
			AboutDialogBox about = new AboutDialogBox(af);
			about.ShowDialog();
			af.licensed = true;           
		}                                                                  
        
		//=======
		// CRACK 	                             
		//=======
		private bool AddedCondition(int n)
		{ 
			// Random.Next() never returns a negative number, so the remainder lies in 0..n-1 and
			// the result is true about once in n calls. For n = 3 that is about one in three; n =
			// 0 throws DivideByZeroException.
			return (rand.Next()%n==0);
		}
                                                                             
        
		//=======
		// CRACK	                             
		//=======
		private void TimerCrackOnTick(Object obj, EventArgs ea)
		{
			// Stopped first because the modal dialog pumps messages, which would otherwise let
			// further ticks open more banners on top of it.
			timerCrack.Stop();
			Banner();
		}
	}
}
