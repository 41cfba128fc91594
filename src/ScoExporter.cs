using System.Linq;
using System.Text;
using System.IO;

namespace LindenmayerTool
{
	class ScoExporter
	{
		private string GenerateScoFile( LSystem lsys )
		{
			StringBuilder sb = new StringBuilder();
			// Notes come from the active system through I(), not from lsys, and the active system
			// must be an LSystem_Musical or the cast throws.
			LSystem_Musical lm = (LSystem_Musical)LSystem.I();

			foreach ( SoundObject s in lm.Score ) {
				sb.Append( s.ToScoreEvent() );
			}

			return sb.ToString();
		}

		public void Export( LSystem lsys, string filename )
		{
			// The final string is regenerated first, so the exported notes reflect the current
			// rules.
			lsys.Do( lsys.GetFinalItteration( false ) );
			string ScoPrefixContent = "";
			// The contents of the prefix file, when it exists, go before the events.
			if ( File.Exists( MusicMenu.CS_Sco_Prefix_File ) )
				ScoPrefixContent += File.ReadAllText( MusicMenu.CS_Sco_Prefix_File );
			ScoPrefixContent += GenerateScoFile( lsys );

			// The full path gives a bare file name the working folder, since GetDirectoryName
			// returns an empty string for it and CreateDirectory rejects that.
			string fileFolder = Path.GetDirectoryName( Path.GetFullPath( filename ) );
			if ( !Directory.Exists( fileFolder ) )
				Directory.CreateDirectory( fileFolder );
			
			File.WriteAllText( filename, ScoPrefixContent );
		}
	}
}
