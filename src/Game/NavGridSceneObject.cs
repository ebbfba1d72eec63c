/*
 * Turns a navigation grid into a Unity mesh of thin quads that trace cell borders.
 * generateVertices asks the row and column builders for segments. The outer builders trace the
 * free cells of the first and last inner row or column. The inner builders walk each pair of
 * neighbouring rows or columns and merge consecutive cells that share a line type into one
 * LineInfo. Each segment becomes a four-vertex, two-triangle quad whose thickness on each side
 * comes from its type. The constructor builds and uploads the mesh only in game mode; setAlpha
 * later rewrites the vertex alpha, and free destroys the mesh and game object before the base
 * release.
 */
using System;
using Scene;
using UnityEngine;
using Nav;
using Gfx;
using Math;
using Util;
using System.Collections.Generic;

namespace Game
{
  public class NavGridSceneObject : SceneObject
  {
    /// <summary>
    /// Each type scales half the line width on the two sides of a segment and supplies the vertex
    /// colour. firstMultiplier_ applies toward negative x or y and secondMultiplier_ toward
    /// positive.
    /// </summary>
    private class NavGridLineType : CustomEnum< NavGridLineType >
    {
      public static readonly NavGridLineType FULL_LINE = new NavGridLineType(
        "FullLine", 1, 1, ColorUtil.CreateColor( 0xFF233A37 ) );
      /// <summary>
      /// Three half widths on the negative side and one on the positive side, so the wider part
      /// lies toward c0, the cell whose edge is traced.
      /// </summary>
      public static readonly NavGridLineType OBSTACLE_BORDER_FIRST = new NavGridLineType(
        "ObstacleBorderFirst", 3, 1, ColorUtil.GREY );
      /// <summary>
      /// Mirror of the first border type: it widens toward positive x or y, where the c1 obstacle
      /// lies.
      /// </summary>
      public static readonly NavGridLineType OBSTACLE_BORDER_SECOND = new NavGridLineType(
        "ObstacleBorderSecond", 1, 3, ColorUtil.GREY );
      /// <summary>
      /// The inner builders use this only as the state between runs, and no segment is ever emitted
      /// with it.
      /// </summary>
      public static readonly NavGridLineType NO_LINE = new NavGridLineType(
        "NoLine", 1, 1, ColorUtil.CLEAR );

      internal float firstMultiplier_;
      internal float secondMultiplier_;
      internal Color color_;

      public NavGridLineType( string name, float firstMultiplier, float secondMultiplier,
        Color color ) : base( name )
      {
        color_ = color;
        firstMultiplier_ = firstMultiplier;
        secondMultiplier_ = secondMultiplier;
      }
    }

    /// <summary>
    /// One segment along cell edges in 2D world space, from start_ to end_, drawn with the width
    /// and colour of type_.
    /// </summary>
    private class LineInfo
    {
      internal NavGridLineType type_;
      internal Vector2 start_;
      internal Vector2 end_;

      public LineInfo( Vector2 start, Vector2 end, NavGridLineType type )
      {
        start_ = start;
        end_ = end;
        type_ = type;
      }
    }

    private Nav.NavGrid grid_;
    private AABBox bounds_;
    private int cols_;
    private int rows_;
    /// <summary>
    /// Holds the 2D vertex positions; vertices_ is made from these same values, so texture
    /// coordinates equal positions.
    /// </summary>
    private Vector2[] uvs_;
    private Vector3[] vertices_;
    /// <summary>
    /// Filled only by generateVertices, which runs only in game mode.
    /// </summary>
    private Color32[] colors_;
    private int[] indices_;
    private float halfLineWidth_;
    private float currTime_;
    private float alpha_;
    private GameObject gameObj_;
    private Mesh mesh_;

    // Constant
    private static readonly Vector2 OFFSET_TO_TOP_LEFT =
			new Vector2( Game.GRID_CELL_SIZE * -0.5f, Game.GRID_CELL_SIZE * -0.5f );
    private static readonly Vector2 OFFSET_TO_TOP_RIGHT =
			new Vector2( Game.GRID_CELL_SIZE * 0.5f, Game.GRID_CELL_SIZE * -0.5f );
    private static readonly Vector2 OFFSET_TO_BOT_LEFT =
			new Vector2( Game.GRID_CELL_SIZE * -0.5f, Game.GRID_CELL_SIZE * 0.5f );
    private static readonly Vector2 OFFSET_TO_BOT_RIGHT =
			new Vector2( Game.GRID_CELL_SIZE * 0.5f, Game.GRID_CELL_SIZE * 0.5f );

		/// <summary>
		/// columns, rows and bounds are stored only so Clone can pass them on; line generation
		/// reads the grid size from navGrid.
		/// </summary>
		public NavGridSceneObject( Nav.NavGrid navGrid, SceneType sceneType, AABBox bounds,
      int columns, int rows, float lineWidth ) :
      base( sceneType, ZGroup.GRID, Int32.MinValue )
		{
      grid_ = navGrid;
      halfLineWidth_ = lineWidth * 0.5f;
      bounds_ = bounds;
      cols_ = columns;
      rows_ = rows;
      alpha_ = 1.0f;
      // Outside game mode no GameObject or mesh is made and the vertex arrays are never assigned.
      if ( EditorUtilWrapper.IN_GAME_MODE )
      {
        gameObj_ = new GameObject( "NavGridSceneObject", typeof( MeshRenderer ), typeof( MeshFilter ) );
        Renderer renderer = gameObj_.GetComponent< Renderer >(); // We set sharedMaterial because we'll not modify the material
        MeshFilter meshFilter = gameObj_.GetComponent< MeshFilter >(); // We access mesh through MeshFilter
        mesh_ = meshFilter.mesh; // This is the way to access a mutable (non-shared) mesh
        renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;

        setGameObjRef( gameObj_ );
        // Must run before the assignments below, which read the arrays it fills.
        generateVertices();
        mesh_.Clear();
        mesh_.vertices = vertices_;
        mesh_.triangles = indices_;
        mesh_.uv = uvs_;
        mesh_.colors32 = colors_;
      }
		}

    public void setAlpha( float alpha )
    {
      alpha = Mathf.Clamp01( alpha ); // Ensure proper range
      // alpha_ starts at 1, so setAlpha(1) right after construction changes nothing, even though
      // the colours still carry each type's own alpha.
      if ( alpha_ != alpha ) // If really needed
      {
        alpha_ = alpha;
        // The cast truncates, so 0.5 gives 127, not 128.
        byte alpha8 = ( byte )( alpha_ * 255.0f );
        for ( int i = colors_.Length ; i-- > 0 ; )
        {
          // Replaces each type's own alpha and keeps the RGB part.
          colors_[ i ].a = alpha8;
        }
        mesh_.colors32 = colors_; // Update mesh
      }
    }

    public float getAlpha()
    {
      return alpha_;
    }

		public override void update( float elapsedTime )
		{
      base.update( elapsedTime );
      currTime_ += elapsedTime;
		}

    /// <summary>
    /// Column 1 is traced as the left outer column, then pairs (i, i+1) for i from 1 to
    /// getColumns()-3 as inner edges, then column getColumns()-2 as the right outer column. With 6
    /// columns this is column 1, pairs (1,2), (2,3), (3,4), then column 4, leaving columns 0 and 5
    /// untouched.
    /// </summary>
    private List< LineInfo > getColumnLineInfos()
    {
      List< LineInfo > lineInfos = new List< LineInfo >();
      getLineInfosForOutterColumn( 1, lineInfos, true );
      int columns = grid_.getColumns() - 2;
      for ( int i = 1 ; i < columns ; ++i )
      {
        getLineInfosForInnerColumn( i, lineInfos );
      }
      getLineInfosForOutterColumn( columns, lineInfos, false );
      return lineInfos;
    }

    /// <summary>
    /// Same scheme over rows: row 1 along its top edge, pairs of rows for the inner edges, and row
    /// getRows()-2 along its bottom edge.
    /// </summary>
    private List< LineInfo > getRowLineInfos()
    {
      List< LineInfo > lineInfos = new List< LineInfo >();
      getLineInfosForOutterRow( 1, lineInfos, true );
      int rows = grid_.getRows() - 2;
      for ( int i = 1 ; i < rows ; ++i )
      {
        getLineInfosForInnerRow( i, lineInfos );
      }
      getLineInfosForOutterRow( rows, lineInfos, false );
      return lineInfos;
    }

    /// <summary>
    /// Traces one side of a column over rows 1 to getRows()-2: the left side when leftMostColumn is
    /// true, otherwise the right side. Each run of free cells gives one FULL_LINE starting at the
    /// top corner of its first cell. An obstacle ends the run at the obstacle's own top corner.
    /// Corners are the cell position plus half a cell in x and y, with top at negative y. Example
    /// with 6 rows, where rows 1 and 2 are free, row 3 is an obstacle and row 4 is free: the first
    /// line runs from the top of row 1 to the top of row 3, and the second from the top of row 4 to
    /// the bottom of row 4.
    /// </summary>
    private void getLineInfosForOutterColumn( int col, List< LineInfo > outLineInfos, bool leftMostColumn )
    {
      Vector2 offset = leftMostColumn ? OFFSET_TO_TOP_LEFT : OFFSET_TO_TOP_RIGHT;
      Vector2 offset2 = leftMostColumn ? OFFSET_TO_BOT_LEFT : OFFSET_TO_BOT_RIGHT;
      NavGridCell cell = null;
      int rows = grid_.getRows() - 1;
      int start = 0;
      Vector2 currStart = Vector2Util.ZERO;
      for ( int i = 1 ; i < rows ; ++i )
      {
        cell = grid_.getCell( i, col );
        if ( cell.isObstacle() )
        {
          if ( start > 0 )
          {
            start = 0;
            outLineInfos.Add( new LineInfo( currStart, cell.getPosition() + offset, NavGridLineType.FULL_LINE ) );
          }
          continue;
        }
        if ( start == 0 ) currStart = cell.getPosition() + offset;
        ++start;
      }
      // cell is the last row's cell here, and it is free because the run is still open.
      if ( start > 0 )
      {
        start = 0;
        outLineInfos.Add( new LineInfo(
          currStart, cell.getPosition() + offset2, NavGridLineType.FULL_LINE ) );
      }
    }

    /// <summary>
    /// Walks the shared edge between column col (c0) and column col+1 (c1), anchored at c0's
    /// right-hand corners, and merges consecutive rows of the same type into one segment. A segment
    /// ends at the top corner of the row where the type changes, so segments meet end to end. A row
    /// where both cells are obstacles closes the run with no line.
    /// </summary>
    private void getLineInfosForInnerColumn( int col, List< LineInfo > outLineInfos )
    {
      NavGridCell c0 = null;
      NavGridCell c1 = null;
      NavGridLineType type = NavGridLineType.NO_LINE;
      // Prepare loop
      int c0col = col;
      int c1col = col + 1;
      int rows = grid_.getRows() - 1;
      int start = 0;
      Vector2 currStart = Vector2Util.ZERO;
      for ( int i = 1 ; i < rows ; ++i )
      {
        c0 = grid_.getCell( i, c0col );
        c1 = grid_.getCell( i, c1col );
        // Simple path first, one is obstacle and the other is not
        bool obstacle0 = c0.isObstacle();
        bool obstacle1 = c1.isObstacle();
        // When exactly one cell is an obstacle, a border type is used unless that obstacle has
        // only obstacles toward the grid edge on its own side (left for c0, right for c1) and also
        // all the way above or below it. Such corner obstacles fall through to a full line. For
        // example, an obstacle c0 in column 1 with an obstacle to its left in column 0 and only
        // obstacles above it gets FULL_LINE.
        if ( obstacle0 != obstacle1 &&
          ((obstacle0 ? isLeftmostObstacle( c0 ) : isRightmostObstacle( c1 )) &&
           (isTopmostObstacle( ( obstacle0 ? c0 : c1 ) ) || isBotmostObstacle( ( obstacle0 ? c0 : c1 ) ))) == false )
        {
          // FIRST when the obstacle is c0, so the thick side lies on c0's side of the edge.
          NavGridLineType currType = obstacle0 ? NavGridLineType.OBSTACLE_BORDER_FIRST : NavGridLineType.OBSTACLE_BORDER_SECOND;
          if ( start == 0 ) // Start fresh
          {
            currStart = c0.getPosition() + OFFSET_TO_TOP_RIGHT;
          }
          else if ( start > 0 && type != currType ) // Type changed
          {
            outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_TOP_RIGHT, type ) );
            start = 0;
            currStart = c0.getPosition() + OFFSET_TO_TOP_RIGHT;
          }
          // From here, current type is unchanged or we have initialized everything
          type = currType; // Just to be sure (keeps unchanged in most cases)
          ++start;
          continue; // Done
        }
        // Otherwise
        if ( obstacle0 && obstacle1 ) // Both obstacles, we end it here
        {
          if ( start > 0 )
          {
            outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_TOP_RIGHT, type ) );
            start = 0;
          }
          type = NavGridLineType.NO_LINE; // Just to be sure
          continue;
        }
        // Else, both Transparent, or one is weird obstacle, treat as full line
        if ( start == 0 ) // Start fresh
        {
          currStart = c0.getPosition() + OFFSET_TO_TOP_RIGHT;
        }
        else if ( start > 0 && type != NavGridLineType.FULL_LINE ) // Type changed
        {
          outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_TOP_RIGHT, type ) );
          start = 0;
          currStart = c0.getPosition() + OFFSET_TO_TOP_RIGHT;
        }
        // From here, current type is unchanged or we have initialized everything
        type = NavGridLineType.FULL_LINE;
        ++start;
      }
      // Take care of the tail
      if ( start > 0 )
      {
        // c0 is the last row's cell here, so the tail ends at its bottom-right corner.
        outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_BOT_RIGHT, type ) );
        start = 0;
      }
    }

    /// <summary>
    /// Row counterpart of the outer column tracer, walking columns 1 to getColumns()-2. It follows
    /// the top edge of the row when topMostRow is true, otherwise the bottom edge. Runs end at the
    /// obstacle's left corner, or at the right corner of the last cell.
    /// </summary>
    private void getLineInfosForOutterRow( int row, List< LineInfo > outLineInfos, bool topMostRow )
    {
      Vector2 offset = topMostRow ? OFFSET_TO_TOP_LEFT : OFFSET_TO_BOT_LEFT;
      Vector2 offset2 = topMostRow ? OFFSET_TO_TOP_RIGHT : OFFSET_TO_BOT_RIGHT;
      NavGridCell cell = null;
      int cols = grid_.getColumns() - 1;
      int start = 0;
      Vector2 currStart = Vector2Util.ZERO;
      for ( int i = 1 ; i < cols ; ++i )
      {
        cell = grid_.getCell( row, i );
        if ( cell.isObstacle() )
        {
          if ( start > 0 )
          {
            start = 0;
            outLineInfos.Add( new LineInfo( currStart, cell.getPosition() + offset, NavGridLineType.FULL_LINE ) );
          }
          continue;
        }
        if ( start == 0 ) currStart = cell.getPosition() + offset;
        ++start;
      }
      if ( start > 0 )
      {
        start = 0;
        outLineInfos.Add( new LineInfo( currStart, cell.getPosition() + offset2, NavGridLineType.FULL_LINE ) );
      }
    }

    /// <summary>
    /// Row counterpart of getLineInfosForInnerColumn: c0 is in row and c1 in row+1, and the edge is
    /// c0's bottom side, starting from its bottom-left corner. Corner obstacles are those with only
    /// obstacles toward their vertical edge (up for c0, down for c1) and also to the left or right.
    /// </summary>
    private void getLineInfosForInnerRow( int row, List< LineInfo > outLineInfos )
    {
      NavGridCell c0 = null;
      NavGridCell c1 = null;
      NavGridLineType type = NavGridLineType.NO_LINE;
      // Prepare loop
      int c0row = row;
      int c1row = row + 1;
      int cols = grid_.getColumns() - 1;
      int start = 0;
      Vector2 currStart = Vector2Util.ZERO;
      for ( int i = 1 ; i < cols ; ++i )
      {
        c0 = grid_.getCell( c0row, i );
        c1 = grid_.getCell( c1row, i );
        // Simple path first, one is obstacle and the other is not
        bool obstacle0 = c0.isObstacle();
        bool obstacle1 = c1.isObstacle();
        if ( obstacle0 != obstacle1 &&
          ((obstacle0 ? isTopmostObstacle( c0 ) : isBotmostObstacle( c1 )) &&
           (isLeftmostObstacle( ( obstacle0 ? c0 : c1 ) ) || isRightmostObstacle( ( obstacle0 ? c0 : c1 ) ))) == false )
        {
          // FIRST when c0, the cell on the top side of the edge, is the obstacle.
          NavGridLineType currType = obstacle0 ? NavGridLineType.OBSTACLE_BORDER_FIRST : NavGridLineType.OBSTACLE_BORDER_SECOND;
          if ( start == 0 ) // Start fresh
          {
            currStart = c0.getPosition() + OFFSET_TO_BOT_LEFT;
          }
          else if ( start > 0 && type != currType ) // Type changed
          {
            outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_BOT_LEFT, type ) );
            start = 0;
            currStart = c0.getPosition() + OFFSET_TO_BOT_LEFT;
          }
          ++start;
          // From here, current type is unchanged or we have initialized everything
          type = currType; // Just to be sure (keeps unchanged in most cases)
          continue; // Done
        }
        // Otherwise
        if ( obstacle0 && obstacle1 ) // Both obstacles, we end it here
        {
          if ( start > 0 )
          {
            outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_BOT_LEFT, type ) );
            start = 0;
          }
          type = NavGridLineType.NO_LINE; // Just to be sure
          continue;
        }
        // Else, both Transparent, or one is weird obstacle, treat as full line
        if ( start == 0 ) // Start fresh
        {
          currStart = c0.getPosition() + OFFSET_TO_BOT_LEFT;
        }
        else if ( start > 0 && type != NavGridLineType.FULL_LINE ) // Type changed
        {
          outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_BOT_LEFT, type ) );
          start = 0;
          currStart = c0.getPosition() + OFFSET_TO_BOT_LEFT;
        }
        ++start;
        // From here, current type is unchanged or we have initialized everything
        type = NavGridLineType.FULL_LINE;
      }
      // Take care of the tail
      if ( start > 0 )
      {
        // c0 is the last column's cell here, so the tail ends at its bottom-right corner.
        outLineInfos.Add( new LineInfo( currStart, c0.getPosition() + OFFSET_TO_BOT_RIGHT, type ) );
        start = 0;
      }
    }

    /// <summary>
    /// True when every cell reached through getLeft is an obstacle, including when the cell has no
    /// left neighbour at all. The walk stops at the first free cell.
    /// </summary>
    private bool isLeftmostObstacle( NavGridCell cell )
    {
      NavGridCell currCell = cell.getLeft();
      while ( currCell != null )
      {
        if ( currCell.isObstacle() == false )
        {
          return false;
        }
        currCell = currCell.getLeft();
      }
      return true;
    }

    /// <summary>
    /// Same walk as isLeftmostObstacle, following getRight.
    /// </summary>
    private bool isRightmostObstacle( NavGridCell cell )
    {
      NavGridCell currCell = cell.getRight();
      while ( currCell != null )
      {
        if ( currCell.isObstacle() == false )
        {
          return false;
        }
        currCell = currCell.getRight();
      }
      return true;
    }

    /// <summary>
    /// Same walk upward through getUp; a cell in the top row returns true at once.
    /// </summary>
    private bool isTopmostObstacle( NavGridCell cell )
    {
      NavGridCell currCell = cell.getUp();
      while ( currCell != null )
      {
        if ( currCell.isObstacle() == false )
        {
          return false;
        }
        currCell = currCell.getUp();
      }
      return true;
    }

    private bool isBotmostObstacle( NavGridCell cell )
    {
      NavGridCell currCell = cell.getDown();
      while ( currCell != null )
      {
        if ( currCell.isObstacle() == false )
        {
          return false;
        }
        currCell = currCell.getDown();
      }
      return true;
    }

    /// <summary>
    /// Emits all row segments, then all column segments, with four vertices and six indices per
    /// segment. Vertices are ordered: start minus the first offset, start plus the second, end
    /// minus the first, end plus the second. Row quads are widened along y and column quads along
    /// x.
    /// </summary>
    private void generateVertices()
    {
      List< LineInfo > rowLineInfos = getRowLineInfos();
      List< LineInfo > colLineInfos = getColumnLineInfos();
      // Foreach info (4 vertices per info)
      int elements = ( rowLineInfos.Count + colLineInfos.Count ) * 4;
      uvs_ = new Vector2[ elements ];
      colors_ = new Color32[ elements ];
      indices_ = new int[ ( elements / 4 ) * 6 ]; // All properly triangulated (2 triangles, 3 index each)

      Vector2 rowOffset = new Vector2( 0.0f, halfLineWidth_ );
      Vector2 colOffset = new Vector2( halfLineWidth_, 0.0f );

      // Both counters start at -1 because every write pre-increments them. For the first segment
      // uv is -1, so its indices are 0,1,2 and 1,3,2; the second segment gets 4,5,6 and 5,7,6.
      int uv = -1;
      int index = -1;
      int limit = rowLineInfos.Count;
      for ( int i = 0 ; i < limit ; ++i )
      {
        LineInfo lineInfo = rowLineInfos[ i ];

        // Add primitive
        indices_[ ++index ] = uv + 1;
        indices_[ ++index ] = uv + 2;
        indices_[ ++index ] = uv + 3;
        indices_[ ++index ] = uv + 2;
        indices_[ ++index ] = uv + 4;
        indices_[ ++index ] = uv + 3;

        // Example: a line width of 2 gives a half width of 1. An OBSTACLE_BORDER_FIRST row segment
        // then spans 3 units toward negative y and 1 toward positive, a 4-unit band, while
        // FULL_LINE spans 1 and 1.
        Vector2 currRowOffset = rowOffset * lineInfo.type_.firstMultiplier_;
        Vector2 nextRowOffset = rowOffset * lineInfo.type_.secondMultiplier_;

        // UVs
        uvs_[ ++uv ] = lineInfo.start_ - currRowOffset;
        colors_[ uv ] = lineInfo.type_.color_;

        uvs_[ ++uv ] = lineInfo.start_ + nextRowOffset;
        colors_[ uv ] = lineInfo.type_.color_;

        uvs_[ ++uv ] = lineInfo.end_ - currRowOffset;
        colors_[ uv ] = lineInfo.type_.color_;

        uvs_[ ++uv ] = lineInfo.end_ + nextRowOffset;
        colors_[ uv ] = lineInfo.type_.color_;
      }

      // Column quads continue the same counters, so their vertices follow the row ones in both
      // arrays.
      limit = colLineInfos.Count;
      for ( int i = 0 ; i < limit ; ++i )
      {
        LineInfo lineInfo = colLineInfos[ i ];

        // Add primitive
        indices_[ ++index ] = uv + 1;
        indices_[ ++index ] = uv + 2;
        indices_[ ++index ] = uv + 3;
        indices_[ ++index ] = uv + 2;
        indices_[ ++index ] = uv + 4;
        indices_[ ++index ] = uv + 3;

        Vector2 currColOffset = colOffset * lineInfo.type_.firstMultiplier_;
        Vector2 nextColOffset = colOffset * lineInfo.type_.secondMultiplier_;

        // UVs
        uvs_[ ++uv ] = lineInfo.start_ - currColOffset;
        colors_[ uv ] = lineInfo.type_.color_;

        uvs_[ ++uv ] = lineInfo.start_ + nextColOffset;
        colors_[ uv ] = lineInfo.type_.color_;

        uvs_[ ++uv ] = lineInfo.end_ - currColOffset;
        colors_[ uv ] = lineInfo.type_.color_;

        uvs_[ ++uv ] = lineInfo.end_ + nextColOffset;
        colors_[ uv ] = lineInfo.type_.color_;
      }

      // The mesh positions are built from the same 2D points as the UVs.
      vertices_ = PolygonUtil.To3D( uvs_ );
    }

    /// <summary>
    /// Drawing is done by the MeshRenderer on gameObj_, so there is nothing to do here.
    /// </summary>
    public override void render( int offsetX, int offsetY )
		{}

    public override System.Object Clone()
		{
      // Doubling restores the width given to the constructor, and the new object rebuilds its mesh
      // from the same grid.
      return new NavGridSceneObject( grid_, getSceneType(), bounds_, cols_, rows_, halfLineWidth_ * 2.0f );
		}

    public override void free ()
    {
      // Outside game mode gameObj_ was never created, so there is nothing to destroy.
      if ( EditorUtilWrapper.IN_GAME_MODE )
      {
        // Destroy things
        MeshFilter[] meshFilters = gameObj_.GetComponentsInChildren< MeshFilter >( true );
        // The mesh obtained through MeshFilter.mesh is its own instance and is not freed with the
        // GameObject, so it is destroyed explicitly. Passing true also reaches inactive children.
        foreach ( var filter in meshFilters )
        {
          if ( filter != null && filter.sharedMesh != null )
          {
            GameObject.Destroy( filter.sharedMesh );
          }
        }
        GameObject.Destroy( gameObj_ );
      }
      // base.free() should be called after we destroy game object. As game object setter might complain
      base.free ();
    }
	}
}
