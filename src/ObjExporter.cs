/*
 * Writes line geometry as Wavefront OBJ text, turning each line into a prism with SegmentFaces
 * sides around it. Export runs GenerateObjFile, which can first merge touching collinear lines of
 * equal width, then sets the shared VerticeCount and appends one GenerateSegment block per line.
 * Each block lists its vertices and then faces that refer to them through the running
 * VerticeCount, so the blocks must be generated in order within one pass for the indices to line
 * up. Objects other than lines are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

namespace LindenmayerTool
{
	public class ObjExporter
	{
		public bool ConsolidateObjects = true;
		public bool AddSegmentEndFaces = true;
		public bool AddSegmentMergeFaces = false;
		public int SegmentFaces = 3;

		private int VerticeCount;

		/// <summary>
		/// The tolerance applies per axis, so vectors match when each of X, Y and Z differs by at
		/// most 1e-8.
		/// </summary>
		private static bool VertexEqual( SharpGL.SceneGraph.Vertex v1, SharpGL.SceneGraph.Vertex v2 )
		{
			float dif = 0.00000001f;
			if ( Math.Abs( v1.X - v2.X ) > dif ) return false;
			if ( Math.Abs( v1.Y - v2.Y ) > dif ) return false;
			if ( Math.Abs( v1.Z - v2.Z ) > dif ) return false;
			return true;
		}

		private List<DrawObject> ConsolidateDrawObjects( List<DrawObject> objsList )
		{
			List<DrawObject> newObjs = new List<DrawObject>();

			// Works on a copy so merged lines can be removed without touching the system's
			// Geometry.
			var objs = new List<DrawObject>();
			objsList.ForEach( o => objs.Add( o ) );
			
			for ( int i = 0; i < objs.Count; i++ ) {
				DrawObject d = objs[i];
				if ( d.GetType() != typeof( DrawObject.DO_Line ) ) continue;
				DrawObject.DO_Line iL = (DrawObject.DO_Line)d;

				SharpGL.SceneGraph.Vertex iv1 = new SharpGL.SceneGraph.Vertex( iL.P1.X, iL.P1.Y, iL.P1.Z );
				SharpGL.SceneGraph.Vertex iv2 = new SharpGL.SceneGraph.Vertex( iL.P2.X, iL.P2.Y, iL.P2.Z );
				SharpGL.SceneGraph.Vertex ivu = new SharpGL.SceneGraph.Vertex( iv2.X - iv1.X, iv2.Y - iv1.Y, iv2.Z - iv1.Z );
				SharpGL.SceneGraph.Vertex ivuOpp = new SharpGL.SceneGraph.Vertex( iv1.X - iv2.X, iv1.Y - iv2.Y, iv1.Z - iv2.Z );
				
				ivu.UnitLength();
				ivuOpp.UnitLength();

				bool hasChanged = true;
				// Scans again after each merge, since a longer line may now touch lines passed
				// earlier. For i (0,0,0)-(0,1,0), the same-direction line (0,1,0)-(0,2,0) moves
				// iv2 to (0,2,0); the opposite line (0,2,0)-(0,1,0) shares iv2 with its P2, so iv2
				// takes its P1, again (0,2,0).
				while ( hasChanged ) {
					hasChanged = false;
					for ( int j = i + 1; j < objs.Count; j++ ) {
						DrawObject d2 = objs[j];
						if ( d2.GetType() != typeof( DrawObject.DO_Line ) ) continue;
						DrawObject.DO_Line jL = (DrawObject.DO_Line)d2;

						SharpGL.SceneGraph.Vertex jv1 = new SharpGL.SceneGraph.Vertex( jL.P1.X, jL.P1.Y, jL.P1.Z );
						SharpGL.SceneGraph.Vertex jv2 = new SharpGL.SceneGraph.Vertex( jL.P2.X, jL.P2.Y, jL.P2.Z );
						SharpGL.SceneGraph.Vertex jvu = new SharpGL.SceneGraph.Vertex( jv2.X - jv1.X, jv2.Y - jv1.Y, jv2.Z - jv1.Z );
						jvu.UnitLength();

						// Widths must be exactly equal.
						if ( !iL.Width.Equals( jL.Width ) ) continue;

						if ( VertexEqual( jvu, ivu ) ) {
							if ( VertexEqual( iv2, jv1 ) ) {
								iv2 = jv2;
								hasChanged = true;
							}
							if ( VertexEqual( iv1, jv2 ) ) {
								iv1 = jv1;
								hasChanged = true;
							}
						}
						
						if ( VertexEqual( jvu, ivuOpp ) ) {
							if ( VertexEqual( iv2, jv2 ) ) {
								iv2 = jv1;
								hasChanged = true;
							}
							if ( VertexEqual( iv1, jv1 ) ) {
								iv1 = jv2;
								hasChanged = true;
							}
						}

						if ( hasChanged ) {
							// The absorbed line is removed; j is always past i, so i's index stays
							// valid.
							objs.RemoveAt( j );
							break;
						}
					}
				}

				// Non-line objects were skipped above and so are absent from the result.
				DrawObject.DO_Line nL = new DrawObject.DO_Line();
				nL.Width = iL.Width;
				nL.P1 = iv1;
				nL.P2 = iv2;
				newObjs.Add( nL );
			}

			return newObjs;
		}

		private string Def_Vertex( SharpGL.SceneGraph.Vertex v )
		{
			return "v " + v.X.ToString( CultureInfo.InvariantCulture ) + " " + v.Y.ToString( CultureInfo.InvariantCulture ) + " " + v.Z.ToString( CultureInfo.InvariantCulture ) + Environment.NewLine;
		}

		private string Def_Face( int[] vs )
		{
			string s = "f ";
			for ( int i = 0; i < vs.Length; i++ )
				s += vs[i].ToString() + " ";
			return s + Environment.NewLine;
		}

		/// <summary>
		/// Rotates an arm of length extension, square to the unit axis, about the axis by angle,
		/// given in radians.
		/// </summary>
		private SharpGL.SceneGraph.Vertex RotationOffsetAboutAxis( SharpGL.SceneGraph.Vertex axis, float extension, float angle )
		{
			//The axis crossed with X, or with Y where the axis runs near X
			SharpGL.SceneGraph.Vertex arm = ( Math.Abs( axis.X ) < 0.9f ) ? new SharpGL.SceneGraph.Vertex( 0, axis.Z, -axis.Y ) : new SharpGL.SceneGraph.Vertex( -axis.Z, 0, axis.X );
			arm.UnitLength();
			arm = arm * extension;

			//Vertices are actually vectors :)
			SharpGL.SceneGraph.Vertex rotatedOffset = new SharpGL.SceneGraph.Vertex();
			// Rodrigues' rotation of arm about the unit axis: arm·cos + (axis×arm)·sin +
			// axis(axis·arm)(1−cos); the dot product is near zero because arm is perpendicular.
			double dt = ( axis.X * arm.X + axis.Y * arm.Y + axis.Z * arm.Z ) * ( 1 - Math.Cos( angle ) );
			rotatedOffset.X = (float)( axis.X * ( dt ) + arm.X * Math.Cos( angle ) + ( -axis.Z * arm.Y + axis.Y * arm.Z ) * Math.Sin( angle ) );
			rotatedOffset.Y = (float)( axis.Y * ( dt ) + arm.Y * Math.Cos( angle ) + ( axis.Z * arm.X - axis.X * arm.Z ) * Math.Sin( angle ) );
			rotatedOffset.Z = (float)( axis.Z * ( dt ) + arm.Z * Math.Cos( angle ) + ( -axis.Y * arm.X + axis.X * arm.Y ) * Math.Sin( angle ) );

			return rotatedOffset;
		}

		private string GenerateSegment( DrawObject.DO_Line l )
		{
			StringBuilder sb = new StringBuilder();

			//Segment Plane normal
			SharpGL.SceneGraph.Vertex planeNormal = new SharpGL.SceneGraph.Vertex( l.P2.X - l.P1.X, l.P2.Y - l.P1.Y, l.P2.Z - l.P1.Z );
			planeNormal.UnitLength();

			// Two rings of vertices, one at each end: SegmentFaces 3 or more gives 2×SegmentFaces,
			// for example 6 for 3 faces with 3 per ring at 0°, 120° and 240°; lower values give 2
			// per ring.
			int VerticeQTY = ( 4 );	//base faces
			if ( SegmentFaces > 2 ) VerticeQTY += ( 2 * ( SegmentFaces - 2 ) );	//2 extra verts per face gt. 2
			int vertsPerRing = VerticeQTY / 2;	//Maths.

			float segmentRadianRotation = (float)( ( 360.0f / SegmentFaces ) * ( Math.PI / 180.0 ) );

			SharpGL.SceneGraph.Vertex[] Verts = new SharpGL.SceneGraph.Vertex[VerticeQTY];
			for ( int i = 0; i < vertsPerRing; i++ ) {
				SharpGL.SceneGraph.Vertex offSet = RotationOffsetAboutAxis( planeNormal, l.Width/2, i * segmentRadianRotation);
				// Vertices sit Width/2 from the line's ends, and i and i + vertsPerRing share one
				// offset, so each side runs parallel to the line.
				Verts[i] = l.P1 + offSet;
				Verts[i + vertsPerRing] = l.P2 + offSet;
			}
			for ( int i = 0; i < VerticeQTY; i++ )
				sb.Append( Def_Vertex( Verts[i] ) );

			int myBaseVert = VerticeCount;
			int vert = myBaseVert;
			int[] face = new int[4];
			// Each side quad joins two neighbours on the first ring to their partners on the
			// second; with base 1 and 3 per ring it writes (1 4 5 2) and (2 5 6 3), then the
			// closing (3 6 4 1).
			for ( int i = 0; i < vertsPerRing-1; i++ ) {
				face[0] = vert;
				face[1] = vert + vertsPerRing;
				face[2] = vert + 1 + vertsPerRing;
				face[3] = vert + 1;
				sb.Append( Def_Face( face ) );
				vert++;
			}
			face[0] = vert;
			face[1] = vert + vertsPerRing;
			face[2] = myBaseVert + vertsPerRing;
			face[3] = myBaseVert;
			sb.Append( Def_Face( face ) );
			// Each cap is one polygon per ring: (1 2 3) and (4 5 6) in that example.
			if ( AddSegmentEndFaces ) {
				face = new int[vertsPerRing];
				for ( int i = 0; i < vertsPerRing; i++ ) face[i] = myBaseVert + i;
				sb.Append( Def_Face( face ) );
				face = new int[vertsPerRing];
				for ( int i = vertsPerRing; i < VerticeQTY; i++ ) face[i-vertsPerRing] = myBaseVert + i;
				sb.Append( Def_Face( face ) );
			}

			// Advancing the shared counter makes the next segment's indices follow these vertices.
			VerticeCount+=VerticeQTY;
			return sb.ToString();
		}

		private string GenerateObjFile( LSystem lsys )
		{
			List<DrawObject> objs = lsys.Geometry;
			// Without consolidation the live Geometry list is read directly.
			if ( ConsolidateObjects )
				objs = ConsolidateDrawObjects( lsys.Geometry );

			StringBuilder sb = new StringBuilder();
			VerticeCount = 1;	//Works like an array, start at index one instead of zero.
			
			foreach ( DrawObject d in objs ) {
				if ( d.GetType() != typeof( DrawObject.DO_Line ) ) continue;
				DrawObject.DO_Line l = (DrawObject.DO_Line)d;
				sb.Append( GenerateSegment( l ) );
			}
			
			return sb.ToString();
		}

		public void Export( LSystem lsys, string filename )
		{
			File.WriteAllText( filename, GenerateObjFile( lsys ) );
		}
	}
}
