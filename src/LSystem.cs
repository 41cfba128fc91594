/*
 * Expands an L-system seed by rewriting its tokens through production rules, then reads the result
 * as turtle commands that fill Geometry, which Render draws. LoadFromFile parses a text definition
 * into a new LSystem_Musical. DoAll reseeds RndGen, expands the seed afresh and passes the string
 * to Do to rebuild Geometry. Callers share one static active instance, reached through I() and
 * swapped by SetActive, which also collects unknown command characters. ApplyWrap and UnApplyWrap
 * set or clear RingAdjustment and then rebuild through DoAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SharpGL.SceneGraph;
using SharpGL;
using System.IO;
using System.Globalization;

namespace LindenmayerTool
{
	public class LSystem
	{
		private static LSystem ActiveSystem = null;
		/// <summary>
		/// Creates a LSystem_Musical on first use, or after SetActive(null), so callers always get
		/// an instance.
		/// </summary>
		public static LSystem I()
		{
			if ( ActiveSystem == null )
				ActiveSystem = new LSystem_Musical();
			return ActiveSystem;
		}

		public static void SetActive( LSystem sys )
		{
			ActiveSystem = sys;
		}

		public string Seed;
		public float StepSize;
		public float RotationAngle;
		public float SegmentWidthInitial;
		public float SegmentWidthDecrement;
		public int Iterations;

		public Random RndGen = new Random();
		public int? RndGenSeed = null;

		public List<ProductionRule> Rules = new List<ProductionRule>();

		public List<string> UserDefTokens = new List<string>();

		/// <summary>
		/// Colours as RGB in X, Y and Z, each from 0 to 1; the first Colour line in LoadFromFile
		/// drops these four defaults.
		/// </summary>
		public List<Vertex> ColourPalette = new List<Vertex>();

		public string FinalString = "";
		public List<DrawObject> Geometry = new List<DrawObject>();

		protected LTurtle Turtle = new LTurtle();
		protected Stack<LTurtle> TurtleStack = new Stack<LTurtle>();

		public float? RingAdjustment = null;
		public bool CurveAdjustOnForward = true;

		public LSystem()
		{
			Seed = "S";
			StepSize = 5;
			RotationAngle = 90;
			SegmentWidthInitial = 1.0f;
			SegmentWidthDecrement = 0.1f;
			Iterations = 10;
			ColourPalette.Add( new Vertex( 1.0f, 1.0f, 1.0f ) );
			ColourPalette.Add( new Vertex( 1.0f, 0.0f, 0.0f ) );
			ColourPalette.Add( new Vertex( 0.0f, 1.0f, 0.0f ) );
			ColourPalette.Add( new Vertex( 0.0f, 0.0f, 1.0f ) );
		}

		/// <summary>
		/// Each token is one character other than a parenthesis, optionally followed by one
		/// parenthesised group with no nesting, so 'F(10)+[X]' gives 'F(10)', '+', '[', 'X', ']'.
		/// Whitespace also becomes a token of its own.
		/// </summary>
		protected MatchCollection GetTokenSet( string str )
		{
			Regex rgx = new Regex( @"[^\(\)](\([^\(\)]+\))?" );
			MatchCollection mc = rgx.Matches( str );
			return mc;
		}

		public string GetNextItteration( string current )
		{
			StringBuilder sb = new StringBuilder();
			MatchCollection mc = GetTokenSet( current );	//Reg-Ex for clean split-by-token list
			foreach ( Match m in mc ) {
				// The first rule in Rules whose isMatch accepts the token wins, so list order
				// decides between rules; unmatched tokens are copied with their parameters.
				ProductionRule rule = Rules.Where( t => t.isMatch( m.Value ) ).FirstOrDefault();
				if ( rule == null )
					sb.Append( m.Value );
				else
					sb.Append( rule.getReplacement( m.Value ) );
			}

			return sb.ToString();
		}

		public string GetFinalItteration( bool useCache = true )
		{
			// The cache is not tied to Seed, Rules or Iterations, so after changing them pass
			// false; with Iterations 0 the Seed is returned, and an expansion that yields an empty
			// string is recomputed on every call.
			if ( String.IsNullOrEmpty( FinalString ) || !useCache ) {
				string currentString = Seed;
				for ( int i = 0; i < Iterations; i++ ) {
					currentString = GetNextItteration( currentString );
				}
				FinalString = currentString;
			}
			return FinalString;
		}

		public void DoSteps( string str, int start, int end )
		{
			string partial = str.Substring( start, end - start );
			Do( partial );
		}

		public void DoAll()
		{
			// Reseeding on every run, rather than once, makes a fixed RndGenSeed give the same
			// random sequence each time.
			if ( RndGenSeed != null )
				RndGen = new Random( (int)RndGenSeed );
			else
				RndGen = new Random();
			
			Do( GetFinalItteration( false ) );
		}

		/// <summary>
		/// Geometry, the turtle and TurtleStack are reset on each call, so unmatched branch starts
		/// do not carry over into the next call.
		/// </summary>
		public virtual void Do( string str )
		{
			Geometry.Clear();
			TurtleStack.Clear();
			Turtle = new LTurtle();
			Turtle.SegmentDiameter = SegmentWidthInitial;

			MatchCollection mc = GetTokenSet( str );	//Reg-Ex for clean split-by-token list
			for ( int mci = 0; mci < mc.Count; mci++ ) {
				Match m = mc[mci];
				string tok = m.Value;
				string cap = "";
				if ( m.Captures.Count > 1 )
					cap = m.Captures[1].Value.Substring( 1, m.Captures[1].Value.Length - 2 );
				Char chr = tok[0];

				// A character whose byte value names an Operation member is a turtle command; any
				// other character is checked against the user tokens.
				if ( Enum.IsDefined( typeof( LTurtle.Operation ), (byte)chr ) ) {
					switch ( (LTurtle.Operation)(byte)chr ) {
		                case LTurtle.Operation.BranchStart:
		                    // The pushed turtle is left as it was at the branch start because
		                    // drawing continues on a new turtle built from it; BranchEnd restores
		                    // it, and with an empty stack BranchEnd does nothing.
		                    TurtleStack.Push( Turtle );
		                    Turtle = new LTurtle( Turtle );
		                    break;
                
		                case LTurtle.Operation.BranchEnd:
		                    if ( TurtleStack.Count > 0 )
		                        Turtle = TurtleStack.Pop();
		                    break;

		                case LTurtle.Operation.CutBranch:
		                    //Fast forward to the branch end, which is carried out next
		                    int brachCloseIdx = (mci + 1);
		                    for ( ; brachCloseIdx < mc.Count; brachCloseIdx++ ) {
		                        if ( mc[brachCloseIdx].Value[0].Equals( (char)LTurtle.Operation.BranchEnd ) ) {
		                            mci = brachCloseIdx - 1;
		                            break;
		                        }
		                    }
		                    break;
                		
		                default:
		                    Turtle.Do( (LTurtle.Operation)(byte)chr );
		                    break;
		            }
				}
				else {
					// Recorded on the active system from I(), not necessarily this one, so each
					// unknown character is logged only once while that list holds it.
					if ( !I().UserDefTokens.Contains( chr.ToString() ) ) {
						Console.WriteLine( "Found invalid turtle command: '" + chr + "'." );
						I().UserDefTokens.Add( chr.ToString() );
					}
				}
			}
		}

		public void Render( OpenGL Renderer)
		{
			foreach ( DrawObject doe in Geometry ) {
				doe.Render( Renderer );
			}
		}

		public static LSystem LoadFromFile( string filename )
		{
			LSystem l = new LSystem_Musical();

			string[] lines = File.ReadAllLines( filename );

			string[] splitters = new string[1] { "-->" };
			Regex parserSeed = new Regex( @"^w\s*:" );
			Regex parserRule = new Regex( @"^p[0-9]*\s*:" );
			Regex parserProb = new Regex( @"\(\s*([0-9\.]*)\s*\)\s*" + splitters.Single() );

			bool isOverribingColours = false;
			foreach ( String s in lines ) {
				String sTrim = s.Trim();
				// '#define' lines take this empty branch and, like other '#' lines and blank
				// lines, change nothing.
				if ( sTrim.StartsWith( "#define" ) ) {
				}
				else if ( sTrim.StartsWith( "#ignore" ) ) {
					continue;
				}
				else if ( sTrim.StartsWith( "#include" ) ) {
					continue;
				}
				else if ( sTrim.StartsWith( "#" ) || sTrim.Equals( "" ) ) {
					continue;
				}
				//Iterations	value
				else if ( sTrim.StartsWith( "Iterations" ) ) {
					try {
						// Takes the text between the first and second colon; with no colon the
						// Trim throws and is logged, and text TryParse rejects sets the field to
						// 0, since TryParse writes 0 on failure.
						int.TryParse( sTrim.Split( ":".ToCharArray() ).Skip( 1 ).FirstOrDefault().Trim(), out l.Iterations );
					}
					catch ( Exception ex ) { Console.WriteLine( "Error: " + ex.ToString() ); }
				}
				//StepSize	value
				else if ( sTrim.StartsWith( "StepSize" ) ) {
					try {
						float.TryParse( sTrim.Split( ":".ToCharArray() ).Skip( 1 ).FirstOrDefault().Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out l.StepSize );
					}
					catch ( Exception ex ) { Console.WriteLine( "Error: " + ex.ToString() ); }
				}
				//AngleIncrement	value
				else if ( sTrim.StartsWith( "AngleIncrement" ) ) {
					try {
						float.TryParse( sTrim.Split( ":".ToCharArray() ).Skip( 1 ).FirstOrDefault().Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out l.RotationAngle );
					}
					catch ( Exception ex ) { Console.WriteLine( "Error: " + ex.ToString() ); }
				}
				//WidthStart	value
				else if ( sTrim.StartsWith( "WidthStart" ) ) {
					try {
						float.TryParse( sTrim.Split( ":".ToCharArray() ).Skip( 1 ).FirstOrDefault().Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out l.SegmentWidthInitial );
					}
					catch ( Exception ex ) { Console.WriteLine( "Error: " + ex.ToString() ); }
				}
				//WidthDecrement	value
				else if ( sTrim.StartsWith( "WidthDecrement" ) ) {
					try {
						float.TryParse( sTrim.Split( ":".ToCharArray() ).Skip( 1 ).FirstOrDefault().Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out l.SegmentWidthDecrement );
					}
					catch ( Exception ex ) { Console.WriteLine( "Error: " + ex.ToString() ); }
				}
				//Colour	value
				else if ( sTrim.StartsWith( "Colour" ) ) {
					// The first Colour line drops the defaults and later ones append, so several
					// lines build one palette.
					if ( !isOverribingColours )
						l.ColourPalette.Clear();
					isOverribingColours = true;
					string value = ( sTrim.Split( ":".ToCharArray() ).Skip( 1 ).FirstOrDefault() ?? "" ).Trim();
					string[] rgbs = value.Split( ",".ToCharArray() );
					foreach ( string cstr in rgbs ) {
						UInt32 colour = 0;
						try {
							// Parsed as hexadecimal: 'FF8000' gives 0xFF8000, which the masks turn
							// into R 1.0, G 128/255 ≈ 0.502, B 0. A value that fails to convert
							// leaves colour 0 and adds black.
							colour = Convert.ToUInt32( cstr.Trim(), 16 );
						}
						catch ( Exception ex ) {
							Console.WriteLine( "Error: " + ex.ToString() );
						}

						Vertex c = new Vertex();
						c.X = (float)( ( colour & 0xff0000 ) >> 16 ) / 255.0f;
						c.Y = (float)( ( colour & 0x00ff00 ) >> 8 ) / 255.0f;
						c.Z = (float)( ( colour & 0x0000ff ) >> 0 ) / 255.0f;
						l.ColourPalette.Add( c );
					}
				}
				//Seed	CHARABC
				else if ( parserSeed.Match( sTrim ).Success ) {
					//LSystem seed parse
					l.Seed = sTrim.Split( ":".ToCharArray() ).Skip( 1 ).FirstOrDefault().Trim();
				}
				//P0: C(0.8) --> F[+C][-C]FC
				else if ( parserRule.Match( sTrim ).Success ) {
					//LSystem rule parse
					ProductionRule rule;
					string key = sTrim.Split( ":".ToCharArray() ).FirstOrDefault();
					string remainder = sTrim.Substring( key.Length ).Trim();
					string[] partsColon = remainder.Split( ":".ToCharArray() );
					string prob = ( partsColon.Length > 1 ) ? partsColon.First().Trim() : "";
					string production = partsColon.Last().Trim();
					Match mcTokens = parserProb.Match( production );
					float probability = 1.0f;
					// For 'p0: C(0.8) --> F[+C][-C]FC', key is 'p0' and parserProb matches '(0.8)
					// -->', giving probability 0.8 and production 'C--> F[+C][-C]FC', which splits
					// into LHS 'C' and RHS 'F[+C][-C]FC'. Without a bracket the probability stays
					// 1, and an unparsable one becomes 0.
					if ( mcTokens.Success ) {
						try {
							float.TryParse( mcTokens.Groups[1].Value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out probability );
						}
						catch ( Exception ex ) { Console.WriteLine( "Error: " + ex.ToString() ); }
						production = production.Replace( mcTokens.Value, splitters.Single() );
					}
					string[] ruleparts = production.Split( splitters, StringSplitOptions.None );
					string ruleLHS = ruleparts.First().Trim();
					string ruleRHS = ruleparts.Last().Trim();

					// A later line with the same LHS adds another weighted RHS to the existing
					// rule and keeps the first line's key.
					rule = l.Rules.Where( r => r.LHS == ruleLHS ).FirstOrDefault();
					if ( rule == null ) {
						rule = new ProductionRule( key );
						l.Rules.Add( rule );
						rule.LHS = ruleLHS;
					}
					rule.RHS.Add( new Tuple<float, string>( probability, ruleRHS ) );
				}
			}

			return l;
		}

		public void ApplyWrap( WrapOptions.Axis axis, WrapOptions.OverlapScales scale, float overlap, bool isProjection )
		{
			float minVal = float.MaxValue;
			float maxVal = float.MinValue;
			foreach ( DrawObject d in Geometry ) {
				DrawObject.DO_Line l = (DrawObject.DO_Line)d;
				if ( l.P1.Y < minVal ) minVal = l.P1.Y;
				if ( l.P2.Y < minVal ) minVal = l.P2.Y;
				if ( l.P1.Y > maxVal ) maxVal = l.P1.Y;
				if ( l.P2.Y > maxVal ) maxVal = l.P2.Y;
			}
			float yExtent = maxVal - minVal;
			double totalAngle = 360.0 / yExtent;
			// Degrees of wrap per unit of height, scaled by overlap as a percent: Y from -10 to 30
			// gives extent 40 and 9 degrees, and overlap 50 makes it 4.5. An extent of 0 gives
			// infinity.
			RingAdjustment = (float)totalAngle * ( overlap / 100.0f );
			
			DoAll();
		}

		public void UnApplyWrap()
		{
			RingAdjustment = null;
			DoAll();
		}
	}
}
