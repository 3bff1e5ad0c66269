using System;
using System.Windows.Forms;

namespace ThrottleStorage
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// The Form1 constructor sets the static instance that folder scanning reports its
			// progress through.
			Application.Run(new Form1());
		}
	}
}
