using System;
using System.Windows.Forms;
using OpenGLES;

namespace DiamondBeer
{
    static class Program
    {
      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      [MTAThread]
      static void Main()
      {
        // Blocks until BeerForm closes; the app exits when it returns.
        Application.Run(new BeerForm());
      }
    }
}
