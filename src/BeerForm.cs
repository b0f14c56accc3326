/*
 * Renders a tiltable glass of drink with OpenGL ES through EGL, steered by a gravity sensor. The
 * constructor sets up EGL and textures, fixes a 512-unit-high projection, creates the sensor,
 * loads the drink choice from Settings.xml and resets the liquid. Then a 40 ms timer reads the
 * gravity vector and recomputes the liquid surface quad, spilling volume when an end of the
 * surface hits the top. It moves the ice cube and bubbles along that surface and invalidates the
 * form so that OnPaint draws the layers and swaps buffers. Taps at the bottom corners close the
 * form or open a settings panel that rewrites the shared drink object, which is saved on closing.
 */
namespace DiamondBeer {
	using Sensors;
	using OpenGLES;
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Xml.Serialization;

	// Main OpenGL form.
	public class BeerForm : System.Windows.Forms.Form {
		/// <summary>
		/// Indexed by drink.Glass, which holds SIMPLE_GLASS or HOEGAARDEN_GLASS.
		/// </summary>
		private Texture[] beerglassTexture = new Texture[2];
		private Texture starTexture;
		private Texture kegTexture;
		/// <summary>
		/// Indexed by drink.Color; the four slots match the four *_COLOR constants.
		/// </summary>
		private Texture[] beerTexture = new Texture[4];
		private Texture bubbleTexture;
		private Texture[] foamTexture = new Texture[2];
		private Texture[] iceCubeTexture = new Texture[3];
		/// <summary>
		/// Indexed by drink.Logo using the drink constants; DrawLogo skips a negative Logo, which
		/// the gin tonic preset uses.
		/// </summary>
		private Texture[] logoTexture = new Texture[3];

		// Display/device/context for OpenGL
		private EGLDisplay myDisplay;
		private EGLSurface mySurface;
		private EGLContext myContext;

		// Screen dimensions
		private Point screen;
		/// <summary>
		/// Copied from screen in ResetGame; all liquid geometry uses these projection units, not
		/// pixels.
		/// </summary>
		private float xMax;
		private float yMax;

		// Foam depth
		private float foamDepth;

		// Position
		private float x1, y1;
		/// <summary>
		/// Corners of the liquid quad in fan order: 1 and 2 are the left and right ends of the
		/// surface, 3 and 4 the bottom right and bottom left.
		/// </summary>
		private float x2, y2;
		private float x3, y3;
		private float x4, y4;

		// Level
		private float level;

		// Volume
		private float volume;

		// Angles
		private float tanZ;
		/// <summary>
		/// tanZ is gv.X / gv.Y and angle is the same tilt in degrees; slope and offset describe the
		/// surface line y = slope * x + offset, which is handed to the ice cube and bubbles.
		/// </summary>
		private float angle;
		private float slope;
		private float offset;

		// Drink type
		private DrinkType drink;

		// Ice cube
		private IceCube iceCube;

		// Bubble engine
		private BubbleEngine bubbles;

		// Last render
		private int lastRender;

		/// <summary>
		/// Picks which of the three ice cube textures a reset uses.
		/// </summary>
		private Random rnd = new Random();

		private bool noiseInProgress;

		// Global sensor objects
		private IGSensor myGSensor;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel settingsPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer updateTimer;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox drinksComboBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox showLogoCheckBox;
		private System.Windows.Forms.CheckBox bubblesCheckBox;
		private System.Windows.Forms.Label label4;

		/// <summary>
		/// These values match the order of the combo box items, so a SelectedIndex maps straight to
		/// a drink; they also index logoTexture.
		/// </summary>
		private const int DUVEL = 0;
		private const int HOEGAARDEN = 1;
		private const int ROOTBEER = 2;
		private const int GIN_TONIC = 3;

		/// <summary>
		/// Indices into beerTexture.
		/// </summary>
		private const int PILS_BEER_COLOR = 0;
		private const int WHITE_BEER_COLOR = 1;
		private const int DARK_BEER_COLOR = 2;
		private const int GIN_TONIC_COLOR = 3;

		private const int SIMPLE_GLASS = 0;
		private const int HOEGAARDEN_GLASS = 1;

		/// <summary>
		/// Constructor.
		/// </summary>
		public BeerForm() {
			// Order matters: InitGL needs the window handle, ResizeGLScene sets screen, which
			// ResetGame reads, and drink must be loaded before ResetGame starts the timer and
			// painting.
			InitializeComponent();
			// The panel stays hidden until a tap in the bottom-left corner.
			settingsPanel.Visible = false;
			settingsPanel.Enabled = false;
			InitGL();
			ResizeGLScene();
			InitializeSensors();
			LoadSettings();
			ResetGame();
		}

		/// <summary>
		/// Resets the game.
		/// </summary>
		private void ResetGame() {
			// The update timer only starts here, so no tick runs before the liquid and its helpers
			// exist.
			updateTimer.Enabled = true;
			xMax = screen.X;
			yMax = screen.Y;
			InitBeer();
			lastRender = System.Environment.TickCount;
			// The ice cube starts centred horizontally, 32 units below the surface.
			iceCube = new IceCube(screen.X / 2, level - 32, iceCubeTexture[rnd.Next(iceCubeTexture.Length)], screen.X, screen.Y);
			bubbles = new BubbleEngine(screen.X, bubbleTexture);
		}

		/// <summary>
		/// Initializes the beer.
		/// </summary>
		private void InitBeer() {
			// Initial beer level
			level = yMax - 40;
			// Example with a 240x320 client: screen is 384x512, so level is 472 and volume 472 *
			// 384 = 181248. The bottom corners sit at -yMax, far below the view, so a tilted
			// surface never exposes the bottom edge.
			x1 = 0;
			x2 = xMax;
			y1 = y2 = level;
			x3 = xMax;
			y3 = -yMax;
			x4 = 0;
			y4 = -yMax;
			// Volume is level times width, so UpdateBeer recovers the level as volume / xMax.
			volume = level * xMax;
			// Foam starts 64 units deep and shrinks over time in UpdateBeer.
			foamDepth = 64;
		}

		/// <summary>
		/// Initializes OpenGL ES/EGL and other OpenGL parameters.
		/// </summary>
		private void InitGL() {
			// Setup display and context
			myDisplay = egl.GetDisplay(EGLNativeDisplayType.Default);
			int major, minor;
			egl.Initialize(myDisplay, out major, out minor);

			EGLConfig[] configs = new EGLConfig[10];
			// Asks for an RGB565 window surface with a 16-bit depth buffer; attributes come in
			// name/value pairs ended by NONE.
			int[] attrList = new int[]{
										  egl.RED_SIZE, 5,
										  egl.GREEN_SIZE, 6,
										  egl.BLUE_SIZE, 5,
										  egl.DEPTH_SIZE, 16,
										  egl.SURFACE_TYPE, egl.WINDOW_BIT,
										  egl.STENCIL_SIZE, egl.DONT_CARE,
										  egl.NONE, egl.NONE
									  };

			int numConfigs;
			// Fails when no config matches; otherwise the first match is used.
			if (!egl.ChooseConfig(myDisplay, attrList, configs, configs.Length, out numConfigs) || (numConfigs < 1)) {
				throw new System.InvalidOperationException("Unable to choose config.");
			}
			EGLConfig config = configs[0];

			mySurface = egl.CreateWindowSurface(myDisplay, config, this.Handle, null);

			myContext = egl.CreateContext(myDisplay, config, EGLContext.None, null);

			// The context must be current before LoadTextures and any gl call, since texture
			// uploads go to the current context.
			egl.MakeCurrent(myDisplay, mySurface, mySurface, myContext);

			LoadTextures();

			gl.ClearColor(0.0f, 0.0f, 0.0f, 1.0f);	 // Black Background
			gl.ShadeModel(gl.SMOOTH);  // Enables Smooth Color Shading
			gl.ClearDepthf(1.0f); // Sets the depthbuffer

			gl.Enable(gl.DEPTH_TEST);

			// Only the blend equation is set here; blending itself is enabled each frame in
			// DrawGLScene.
			gl.BlendFunc(gl.SRC_ALPHA, gl.ONE_MINUS_SRC_ALPHA);

			gl.MatrixMode(gl.MODELVIEW);
			gl.LoadIdentity();

			float[] ambient0 = { 0.99f, 0.99f, 0.49f, 1.0f };
			float[] diffuse0 = { 1.0f, 1.0f, 1.0f, 1.0f };
			// A w of 1 makes LIGHT1 a positional light.
			float[] position0 = { 00.0f, 10.0f, 10f, 1.0f };

			unsafe {
				fixed (float* pAmbient0 = ambient0, pDiffuse0 = diffuse0, pPosition0 = position0) {
					gl.Lightfv(gl.LIGHT1, gl.AMBIENT, pAmbient0);
					gl.Lightfv(gl.LIGHT1, gl.DIFFUSE, pDiffuse0);
					gl.Lightfv(gl.LIGHT1, gl.POSITION, pPosition0);
					gl.Enable(gl.LIGHT1);
				}
			}

			// LIGHT0 runs with its default parameters.
			gl.Enable(gl.LIGHT0);
			gl.Enable(gl.LIGHTING);
		}

		/// <summary>
		/// Resizes OpenGL ES display.
		/// </summary>
		private void ResizeGLScene() {
			gl.Viewport(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width, this.ClientRectangle.Height);	// Reset The Current Viewport
			gl.MatrixMode(gl.PROJECTION);	// Select The Projection Matrix
			gl.LoadIdentity();				// Reset The Projection Matrix
			// The view is always 512 units high and its width follows the aspect ratio: 240x320
			// gives 384x512. The z range of -10 to 10 holds the layer depths 0, 8, 8.5 and 9 used
			// when drawing.
			screen.X = (int)(512.0f * this.ClientRectangle.Width / this.ClientRectangle.Height);
			screen.Y = 512;
			gl.Orthof(0, screen.X, 0, screen.Y, -10, 10);
			gl.MatrixMode(gl.MODELVIEW);	// Select The Modelview Matrix
			gl.LoadIdentity();				// Reset The Modelview Matrix
		}

		/// <summary>
		/// An OpenGL ES perspective function.
		/// </summary>
		/// <param name="fovy"></param>
		/// <param name="aspect"></param>
		/// <param name="zNear"></param>
		/// <param name="zFar"></param>
		private void gluPerspective(float fovy, float aspect, float zNear, float zFar) {
			// Builds a frustum from a vertical field of view in degrees. For example, fovy 90 and
			// zNear 1 give top 1, and aspect 1.5 gives left -1.5 and right 1.5.
			float left, right, bottom, top;

			top = zNear * (float)Math.Tan(fovy * Math.PI / 360.0f);
			bottom = -top;
			left = bottom * aspect;
			right = top * aspect;

			gl.Frustumf(left, right, bottom, top, zNear, zFar);
		}

		/// <summary>
		/// Loads all textures.
		/// </summary>
		/// <returns></returns>
		private bool LoadTextures() {
			// Resources are looked up by namespace-prefixed manifest names; any exception shows a
			// message, closes the form and returns false.
			try {
				Assembly myAssembly = Assembly.GetExecutingAssembly();
				starTexture = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.star-32x32.png"), true);
				kegTexture = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.vat.png"), true);
				bubbleTexture = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.bubble.png"), true);
				beerglassTexture[SIMPLE_GLASS] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.beerglass.png"), true);
				beerglassTexture[HOEGAARDEN_GLASS] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.beerglass2.png"), true);
				beerTexture[PILS_BEER_COLOR] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.beercolor.png"), true);
				beerTexture[WHITE_BEER_COLOR] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.beercolor2.png"), true);
				beerTexture[DARK_BEER_COLOR] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.beercolor3.png"), false);
				beerTexture[GIN_TONIC_COLOR] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.gincolor.png"), true);
				foamTexture[0] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.foam01.png"), true);
				logoTexture[DUVEL] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.Duvel.png"), true);
				logoTexture[HOEGAARDEN] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.Hoegaarden.png"), true);
				logoTexture[ROOTBEER] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.RootBeer.png"), true);
				iceCubeTexture[0] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.icecube1.png"), true);
				iceCubeTexture[1] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.icecube2.png"), true);
				iceCubeTexture[2] = Texture.LoadStream(myAssembly.GetManifestResourceStream("DiamondBeer.icecube3.png"), true);
			} catch (Exception ex) {
				ShowErrorMessage("Error during load of textures", ex);
				return false;
			}

			return true;
		}

		/// <summary>Paints the background.</summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground(PaintEventArgs e) {
		}

		/// <summary>On paint.</summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e) {
			// The scene is drawn into the back buffer, and the swap makes it visible.
			DrawGLScene();
			egl.SwapBuffers(myDisplay, mySurface);
		}

		/// <summary>
		/// Draws the OpenGL stuff.
		/// </summary>
		private void DrawGLScene() {
			// Depth testing is on while the liquid, foam, ice and bubbles are drawn so that they
			// layer by z.
			gl.Clear(gl.COLOR_BUFFER_BIT | gl.DEPTH_BUFFER_BIT);
			gl.Enable(gl.LIGHTING);
			gl.MatrixMode(gl.MODELVIEW);

			gl.Enable(gl.BLEND);
			gl.Enable(gl.TEXTURE_2D);
			gl.Enable(gl.DEPTH_TEST);

			DrawBeer();
			// Foam is drawn only while liquid is left and the drink has foam.
			if (level > 0.1f && drink.Foam) {
				DrawFoam();
			}
			if (drink.ShowIce) {
				DrawIceCube();
			}
			if (drink.ShowBubbles) {
				DrawBubbles();
			}

			// With depth testing off, the glass at z 8 draws over the liquid layers. DrawLogo
			// turns depth testing back on when it draws a logo, so the icons below are then
			// depth-tested.
			gl.Disable(gl.DEPTH_TEST);
			// Draw beerglass
			gl.LoadIdentity();
			gl.Translatef(screen.X / 2, screen.Y / 2f, 8.0f);
			DrawCenteredSprite(beerglassTexture[drink.Glass]);
			// Draw logo.
			DrawLogo();

			// Draw icons.
			gl.LoadIdentity();
			// Star icon at the bottom right and keg icon at the bottom left; GL y runs up, so
			// these match the bottom-corner tap regions in BeerForm_Click.
			gl.Translatef(screen.X - 16, 16, 9);
			DrawCenteredSprite(starTexture);
			gl.LoadIdentity();
			gl.Translatef(16, 16, 9);
			DrawCenteredSprite(kegTexture);

			// Finalize.			
			gl.Disable(gl.TEXTURE_2D);
			gl.Flush();
		}

		/// <summary>
		/// Paired in order with DrawCenteredSprite's vertices (0,H), (0,0), (W,0), (W,H).
		/// </summary>
		private static readonly float[] textureCoords = {
			0.0f, 0.0f,
			0.0f, 1.0f,
			1.0f, 1.0f,
			1.0f, 0.0f,
		};

		/// <summary>
		/// Paired in order with the fan vertices corner 1, 2, 3 and 4 in DrawBeer.
		/// </summary>
		private static readonly float[] beerTextureCoords = {
			0.0f, 1.0f,
			0.0f, 0.0f,
			1.0f, 1.0f,
			1.0f, 0.0f,
		};

		/// <summary>
		/// Tiles the foam texture 5 times across and 2 times up, which relies on the REPEAT wrap
		/// set in DrawFoam.
		/// </summary>
		private static readonly float[] foamTextureCoords = {
			0.0f, 0.0f,
			0.0f, 2.0f,
			5.0f, 2.0f,
			5.0f, 0.0f,
		};

		private static readonly float[] spriteCoords = {
			0.0f, 1.0f,
			0.0f, 0.0f,
			1.0f, 1.0f,
			1.0f, 0.0f,
		};

		/// <summary>
		/// Draws a quad the size of the texture with its centre at the current modelview origin, so
		/// callers first load identity and translate to the centre point. A 32x32 star is shifted
		/// by -16,-16.
		/// </summary>
		private void DrawCenteredSprite(Texture texture) {
			float[] fCoords = new float[12];
			int count = 0;
			fCoords[count++] = 0.0f;
			fCoords[count++] = texture.Height;
			fCoords[count++] = 0.0f;
			fCoords[count++] = 0.0f;
			fCoords[count++] = 0.0f;
			fCoords[count++] = 0.0f;
			fCoords[count++] = texture.Width;
			fCoords[count++] = 0.0f;
			fCoords[count++] = 0.0f;
			fCoords[count++] = texture.Width;
			fCoords[count++] = texture.Height;
			fCoords[count++] = 0.0f;
			gl.BindTexture(gl.TEXTURE_2D, texture.Name);
			// Applied after the caller's translation, so it offsets from the chosen centre.
			gl.Translatef(-texture.Width / 2, -texture.Height / 2, 0);
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.REPEAT);
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.REPEAT);
			gl.EnableClientState(gl.VERTEX_ARRAY);
			gl.EnableClientState(gl.TEXTURE_COORD_ARRAY);
			unsafe {
				fixed (float* texLocation = textureCoords, posLocation = fCoords) {
					gl.VertexPointer(3, gl.FLOAT, 0, new IntPtr(posLocation));
					gl.TexCoordPointer(2, gl.FLOAT, 0, new IntPtr(texLocation));
					gl.DrawArrays(gl.TRIANGLE_FAN, 0, 4);
				}
			}
			gl.DisableClientState(gl.VERTEX_ARRAY);
			gl.DisableClientState(gl.TEXTURE_COORD_ARRAY);
			gl.Flush();
		}

		/// <summary>
		/// Draws the beer.
		/// </summary>
		private void DrawBeer() {
			// Identity modelview, so the corner fields are used as absolute projection
			// coordinates.
			gl.BlendFunc(gl.SRC_ALPHA, gl.ONE_MINUS_SRC_ALPHA);
			gl.LoadIdentity();
			float[] fCoords = new float[12];
			int count = 0;
			fCoords[count++] = x1;
			fCoords[count++] = y1;
			fCoords[count++] = 0.0f;

			fCoords[count++] = x2;
			fCoords[count++] = y2;
			fCoords[count++] = 0.0f;

			fCoords[count++] = x3;
			fCoords[count++] = y3;
			fCoords[count++] = 0.0f;

			fCoords[count++] = x4;
			fCoords[count++] = y4;
			fCoords[count++] = 0.0f;

			gl.Color4f(1.0f, 1.0f, 1.0f, 0.0f);
			gl.BindTexture(gl.TEXTURE_2D, beerTexture[drink.Color].Name);
			gl.EnableClientState(gl.VERTEX_ARRAY);
			gl.EnableClientState(gl.TEXTURE_COORD_ARRAY);
			unsafe {
				fixed (float* texLocation = beerTextureCoords, posLocation = fCoords) {
					gl.VertexPointer(3, gl.FLOAT, 0, new IntPtr(posLocation));
					gl.TexCoordPointer(2, gl.FLOAT, 0, new IntPtr(texLocation));
					gl.DrawArrays(gl.TRIANGLE_FAN, 0, 4);
				}
			}
			gl.DisableClientState(gl.VERTEX_ARRAY);
			gl.DisableClientState(gl.TEXTURE_COORD_ARRAY);
			gl.Flush();
		}

		/// <summary>
		/// Draws the foam.
		/// </summary>
		private void DrawFoam() {
			// The foam is a band from the surface line up by foamDepth at both ends, so it tilts
			// with the liquid.
			gl.LoadIdentity();
			float[] fCoords = new float[12];
			int count = 0;
			fCoords[count++] = x1;
			fCoords[count++] = y1;
			fCoords[count++] = 0.0f;

			fCoords[count++] = x1;
			fCoords[count++] = y1 + foamDepth;
			fCoords[count++] = 0.0f;

			fCoords[count++] = x2;
			fCoords[count++] = y2 + foamDepth;
			fCoords[count++] = 0.0f;

			fCoords[count++] = x2;
			fCoords[count++] = y2;
			fCoords[count++] = 0.0f;

			gl.BindTexture(gl.TEXTURE_2D, foamTexture[0].Name);
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_S, gl.REPEAT);
			gl.TexParameteri(gl.TEXTURE_2D, gl.TEXTURE_WRAP_T, gl.REPEAT);
			gl.EnableClientState(gl.VERTEX_ARRAY);
			gl.EnableClientState(gl.TEXTURE_COORD_ARRAY);
			unsafe {
				fixed (float* texLocation = foamTextureCoords, posLocation = fCoords) {
					gl.VertexPointer(3, gl.FLOAT, 0, new IntPtr(posLocation));
					gl.TexCoordPointer(2, gl.FLOAT, 0, new IntPtr(texLocation));
					gl.DrawArrays(gl.TRIANGLE_FAN, 0, 4);
				}
			}
			gl.DisableClientState(gl.VERTEX_ARRAY);
			gl.DisableClientState(gl.TEXTURE_COORD_ARRAY);
			gl.Flush();
		}

		/// <summary>
		/// Draws the logo.
		/// </summary>
		private void DrawLogo() {
			if (drink.Logo < 0 || !drink.ShowLogo) return;
			gl.Enable(gl.DEPTH_TEST);
			gl.LoadIdentity();
			// The logo sits at two-thirds of the height at z 8.5, in front of the glass at z 8.
			gl.Translatef(screen.X / 2, screen.Y / 1.5f, 8.5f);
			DrawCenteredSprite(logoTexture[drink.Logo]);
		}

		/// <summary>
		/// Draws the ice cube.
		/// </summary>
		private void DrawIceCube() {
			gl.Enable(gl.DEPTH_TEST);
			iceCube.draw();
			gl.Flush();
		}

		/// <summary>
		/// Draws the bubbles.
		/// </summary>
		private void DrawBubbles() {
			// Draw Bubbles 
			if (level > 50 && drink.ShowBubbles) {
				// Bubbles show only when the level is above 50 units.
				bubbles.draw();
			}
		}

		/// <summary>
		/// Gets the normal.
		/// </summary>
		/// <param name="v3"></param>
		/// <param name="v2"></param>
		/// <param name="v1"></param>
		/// <returns></returns>
		private Vector3f getNormal(Vector3f v3, Vector3f v2, Vector3f v1) {
			// Gives the unit normal of triangle v1, v2, v3 from the cross product of its two edges
			// out of v2.
			Vector3f edge1 = v1 - v2;
			Vector3f edge2 = v3 - v2;
			return edge1.CrossProduct(edge2).Normalize();
		}

		/// <summary>
		/// Shows an error message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex"></param>
		private void ShowErrorMessage(string message, Exception ex) {
			// Closing the form runs BeerForm_Closing, which saves settings and tears down EGL.
			System.Windows.Forms.MessageBox.Show(message, "Diamond Roller - Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			this.Close();
		}

		/// <summary>
		/// Initializes sensors.
		/// </summary>
		private void InitializeSensors() {
			// The factory decides which sensor implementation is used.
			myGSensor = GSensorFactory.CreateGSensor();
		}

		/// <summary>
		/// Destroys sensors.
		/// </summary>
		private void DestroySensors() {
			if (myGSensor != null) {
				myGSensor.Dispose();
			}
		}

		/// <summary>
		/// Taps within 48 pixels of the bottom-right corner close the form, and taps near the
		/// bottom left open settings. On a 240x320 client a tap at (220,300) closes. Elsewhere a
		/// tap resets only when the level is below 100, so a full glass is not refilled.
		/// </summary>
		private void BeerForm_Click(object sender, System.EventArgs e) {
			Point p = this.PointToClient(System.Windows.Forms.Control.MousePosition);
			if (p.X > this.ClientRectangle.Width - 48 && p.Y > this.ClientRectangle.Height - 48) {
				this.Close();
			} else if (p.X < 48 && p.Y > this.ClientRectangle.Height - 48) {
				ShowSettings();
			} else {
				if (level < 100f) ResetGame();
			}
		}

		/// <summary>
		/// Shows the settings panel.
		/// </summary>
		private void ShowSettings() {
			// Works because DrinkValue uses the same numbering as the combo items.
			drinksComboBox.SelectedIndex = drink.DrinkValue;
			showLogoCheckBox.Checked = drink.ShowLogo;
			bubblesCheckBox.Checked = drink.ShowBubbles;
			settingsPanel.Enabled = true;
			settingsPanel.Visible = true;
		}

		/// <summary>
		/// Called when the form closes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BeerForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Save configuration settings
			SaveConfigSettings();

			// Destroy OpenGL stuff.
			if (!egl.DestroySurface(myDisplay, mySurface)) {
				throw new Exception("Error while destroying surface.");
			}
			// The surface is destroyed before the context, and the display is terminated last.
			if (!egl.DestroyContext(myDisplay, myContext)) {
				throw new Exception("Error while destroying context.");
			}
			if (!egl.Terminate(myDisplay)) {
				throw new Exception("Error while terminating display.");
			}

			// The sensor is disposed only after the EGL teardown has succeeded.
			DestroySensors();
		}

		private void updateTimer_Tick(object sender, System.EventArgs e) {
			// Set gravity angle
			GVector gv = myGSensor.GetGVector();
			// An upright device (X 0) gives tanZ 0 and a flat surface. A tilt past 89 degrees
			// either way sets level negative, and UpdateBeer then empties the glass until the next
			// reset.
			tanZ = (float)(gv.X / gv.Y);
			angle = (float)(Math.Atan2(gv.X, gv.Y) * 180 / Math.PI);
			// Beer spilled!
			if (Math.Abs(angle) > 89) level = -1;
			// Move beer.
			int renderTime = System.Environment.TickCount;
			// TickCount is in milliseconds, so this is seconds, about 0.04 at the 40 ms interval.
			float elapsedTime = (renderTime - lastRender) / 1000f;
			UpdateBeer(elapsedTime);
			// The beer updates first so the ice cube and bubbles get this tick's slope and offset.
			iceCube.update(elapsedTime, angle, slope, offset);
			bubbles.update(elapsedTime, new Vector3f(-(float)gv.X, (float)gv.Y, 0), slope, offset);
			lastRender = renderTime;
			// Invalidate queues a paint, so drawing happens in OnPaint and not in the tick.
			this.Invalidate();
		}

		/// <summary>
		/// Updates the beer position.
		/// </summary>
		/// <param name="elapsedTime"></param>
		private void UpdateBeer(float elapsedTime) {
			bool moved = false;

			// Empty glass: all corners move off screen to -10, and the level stays at 0 on every
			// later tick until ResetGame.
			if (level < 0.1f) {
				level = 0;
				x1 = x2 = x3 = x4 = -10f;
				y1 = y2 = y3 = y4 = -10f;
				return;
			}

			// Half the width times the tilt tangent raises one end and lowers the other. With xMax
			// 384, tanZ 0.25 and level 472, delta is 48, so y1 is 424 and y2 is 520, which is then
			// clamped to 512 and counts as a spill.
			float delta = (tanZ * xMax) / 2;
			y1 = level - delta;
			y2 = level + delta;

			float a = level / yMax;

			if (a < 0.05f) {
				a = 0.05f;
			}

			if (y1 > yMax) {
				y1 = yMax;
				moved = true;
			}

			if (y2 > yMax) {
				y2 = yMax;
				moved = true;
			}

			// When an end of the surface drops below 0, the bottom corner on that side goes to
			// twice that negative height so it stays below the surface; otherwise it stays at
			// -yMax.
			if (y2 < 0) {
				y3 = y2 * 2;
			} else {
				y3 = -yMax;
			}

			if (y1 < 0) {
				y4 = y1 * 2;
			} else {
				y4 = -yMax;
			}

			// If the beer has spilled
			if (moved) {
				// Spill rate per second is a seventh and a half of the volume, at least 5000.
				// Volume 181248 loses about 24166 per second, so a 0.04 s tick lowers the level by
				// about 967 / 384, or roughly 2.5 units.
				float dVolume = volume / 7.5f;
				if (dVolume < 5000) {
					dVolume = 5000;
				}
				volume = volume - (dVolume * elapsedTime);
				level = volume / xMax;
			}

			// x1 and x2 stay 0 and xMax here, so slope equals tanZ unless an end was clamped.
			// offset is the left end's height.
			slope = (y2 - y1) / (x2 - x1);
			offset = y1;

			// Foam thins by half a unit per second down to 2, so going from 64 to 2 takes 124
			// seconds.
			foamDepth = foamDepth - elapsedTime / 2;
			if (foamDepth < 2) {
				foamDepth = 2;
			}
		}

		/// <summary>
		/// Ok button clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void okButton_Click(object sender, System.EventArgs e) {
			// The checkboxes are copied first, then the combo index picks a full preset. An index
			// outside 0 to 3, such as -1 with nothing selected, leaves the earlier preset in
			// place.
			settingsPanel.Enabled = false;
			settingsPanel.Visible = false;
			drink.ShowLogo = showLogoCheckBox.Checked;
			drink.ShowBubbles = bubblesCheckBox.Checked;

			switch (drinksComboBox.SelectedIndex) {
				case DUVEL:
					drink.DrinkValue = DUVEL;
					drink.Color = PILS_BEER_COLOR;
					drink.Glass = SIMPLE_GLASS;
					drink.ShowIce = false;
					drink.Foam = true;
					drink.Logo = DUVEL;
					break;
				case HOEGAARDEN:
					drink.DrinkValue = HOEGAARDEN;
					drink.Color = WHITE_BEER_COLOR;
					drink.Glass = HOEGAARDEN_GLASS;
					drink.ShowIce = false;
					drink.Foam = true;
					drink.Logo = HOEGAARDEN;
					break;
				case ROOTBEER:
					drink.DrinkValue = ROOTBEER;
					drink.Color = DARK_BEER_COLOR;
					drink.Glass = SIMPLE_GLASS;
					drink.ShowIce = false;
					drink.Foam = true;
					drink.Logo = ROOTBEER;
					break;
				case GIN_TONIC:
					drink.DrinkValue = GIN_TONIC;
					drink.Color = GIN_TONIC_COLOR;
					drink.Glass = SIMPLE_GLASS;
					drink.ShowIce = true;
					drink.Foam = false;
					drink.Logo = -1;
					break;
			}
		}

		/// <summary>
		/// Cancel button clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cancelButton_Click(object sender, System.EventArgs e) {
			settingsPanel.Enabled = false;
			settingsPanel.Visible = false;
		}

		/// <summary>
		/// Load configuration settings.
		/// </summary>
		private void LoadSettings() {
			// Reads Settings.xml next to the assembly. Any failure, such as a missing file or bad
			// XML, falls back to the Hoegaarden preset with logo off and bubbles on, and the
			// reader is always closed.
			TextReader reader = null;
			try {
				string myAssemblyPath = Assembly.GetExecutingAssembly().Location;
				string myAssemblyParentPath = Path.GetDirectoryName(myAssemblyPath);
				reader = new StreamReader(Path.Combine(myAssemblyParentPath, "Settings.xml"));
				XmlSerializer serializer = new XmlSerializer(typeof(DrinkType));
				drink = (DrinkType)serializer.Deserialize(reader);
			} catch {
				// If we have no settings, create them now.
				drink = new DrinkType();
				drink.DrinkValue = HOEGAARDEN;
				drink.Color = WHITE_BEER_COLOR;
				drink.Glass = HOEGAARDEN_GLASS;
				drink.ShowIce = false;
				drink.Foam = true;
				drink.Logo = HOEGAARDEN;
				drink.ShowLogo = false;
				drink.ShowBubbles = true;
			} finally {
				if (reader != null) {
					reader.Close();
				}
			}
		}

		protected void SaveConfigSettings() {
			TextWriter writer = null;
			try {
				string myAssemblyPath = Assembly.GetExecutingAssembly().Location;
				string myAssemblyParentPath = Path.GetDirectoryName(myAssemblyPath);

				// Passing false overwrites any existing Settings.xml instead of appending.
				writer = new StreamWriter(Path.Combine(myAssemblyParentPath, "Settings.xml"), false);
				XmlSerializer serializer = new XmlSerializer(typeof(DrinkType));
				serializer.Serialize(writer, drink);
			} catch (Exception ex) {
				// Shows the error and closes the form.
				ShowErrorMessage("Configuration settings could not be saved", ex);
			} finally {
				if (writer != null) {
					writer.Close();
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Only designer components are disposed here; EGL objects and the sensor are released
			// in BeerForm_Closing.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent() {
			this.settingsPanel = new System.Windows.Forms.Panel();
			this.bubblesCheckBox = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.showLogoCheckBox = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.drinksComboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.updateTimer = new System.Windows.Forms.Timer();
			this.settingsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// settingsPanel
			// 
			this.settingsPanel.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
			this.settingsPanel.Controls.Add(this.bubblesCheckBox);
			this.settingsPanel.Controls.Add(this.label4);
			this.settingsPanel.Controls.Add(this.showLogoCheckBox);
			this.settingsPanel.Controls.Add(this.label3);
			this.settingsPanel.Controls.Add(this.cancelButton);
			this.settingsPanel.Controls.Add(this.okButton);
			this.settingsPanel.Controls.Add(this.label2);
			this.settingsPanel.Controls.Add(this.drinksComboBox);
			this.settingsPanel.Controls.Add(this.label1);
			this.settingsPanel.Location = new System.Drawing.Point(3, 35);
			this.settingsPanel.Name = "settingsPanel";
			this.settingsPanel.Size = new System.Drawing.Size(234, 176);
			// 
			// bubblesCheckBox
			// 
			this.bubblesCheckBox.Location = new System.Drawing.Point(86, 85);
			this.bubblesCheckBox.Name = "bubblesCheckBox";
			this.bubblesCheckBox.Size = new System.Drawing.Size(133, 20);
			this.bubblesCheckBox.TabIndex = 11;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(5, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(75, 22);
			this.label4.Text = "Bubbles:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// showLogoCheckBox
			// 
			this.showLogoCheckBox.Location = new System.Drawing.Point(86, 59);
			this.showLogoCheckBox.Name = "showLogoCheckBox";
			this.showLogoCheckBox.Size = new System.Drawing.Size(133, 20);
			this.showLogoCheckBox.TabIndex = 9;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(5, 62);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(75, 22);
			this.label3.Text = "Show Logo:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Gold;
			this.cancelButton.Location = new System.Drawing.Point(116, 143);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(66, 21);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Gold;
			this.okButton.Location = new System.Drawing.Point(44, 143);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(66, 21);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "Ok";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(5, 31);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(75, 22);
			this.label2.Text = "Drink:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// drinksComboBox
			// 
			this.drinksComboBox.Items.Add("Duvel");
			this.drinksComboBox.Items.Add("Hoegaarden");
			this.drinksComboBox.Items.Add("Rootbeer");
			this.drinksComboBox.Items.Add("Gin Tonic");
			this.drinksComboBox.Location = new System.Drawing.Point(86, 31);
			this.drinksComboBox.Name = "drinksComboBox";
			this.drinksComboBox.Size = new System.Drawing.Size(134, 22);
			this.drinksComboBox.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Gold;
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(234, 19);
			this.label1.Text = "Beer Settings";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// updateTimer
			// 
			this.updateTimer.Interval = 40;
			this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
			// 
			// BeerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.Controls.Add(this.settingsPanel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "BeerForm";
			this.Text = "Diamond Beer";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Click += new System.EventHandler(this.BeerForm_Click);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.BeerForm_Closing);
			this.settingsPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
