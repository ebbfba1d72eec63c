/*
 * Drives the preview and placement of one tower on the combat map. Each mouse callback turns the
 * cursor into combat-viewport space plus a per-shape offset and passes it to updateOverlays.
 * updateOverlays validates the covered grid cells, places temporary navigation objects on the
 * preview grid to test whether the path gets blocked, and shows the green or red indicator with
 * stat overlays. A press followed by a release in the same cell calls the build callback and
 * closes the builder. free must still be called afterwards to remove the listeners and scene
 * objects. TowerBuilderId hands out increasing integer ids from a static counter.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Gfx;
using Scene;
using Input;
using Collision;
using Math;
using Util;
using Nav;
using Sound;

namespace Game {
/*============================================================================
 *  Tower Builder
 *==========================================================================*/
public class TowerBuilder: ISelector, Util.IFreeable {
	/// <summary>
	/// Polygon with the combat viewport's dimensions. It serves as the input area and also as the
	/// bound that every covered cell's position must fall inside.
	/// </summary>
	protected CollisionShape area_;
	protected TowerMgr towerMgrRef_;
	protected GameMap gameMapRef_;
	/// <summary>
	/// Added to every converted mouse position, so the position passed to onBuild_ includes it too.
	/// </summary>
	protected Vector2 buildOffset_;
	
  protected Action<Vector2,TowerType, uint> onBuild_;
	protected Action onClose_;
	protected Action onCancel_;
	
	protected InteractiveObject interObj_;
	
	// Desired Tower Type for this build
	protected TowerType type_;
	/// <summary>
	/// Checked again with canPay on every updateOverlays call, so the preview reacts to money
	/// changing while it is open.
	/// </summary>
	protected uint cost_;
	
	protected Vector2 mousePos_;
	
	protected Vector2 centerPos_;
	
	protected Game gameRef_;
	
	// track state of build
	protected NavGridCell currCell_;
	
	// Defines the cells being used to place the tower
  protected TowerShape towerShape_ = null;
  /// <summary>
  /// Filled by reference through getCellsInArea and emptied at the end of each updateOverlays call.
  /// </summary>
  protected List<NavGridCell> currCells_ = new List<NavGridCell>();
  protected List<NavGridCell> baseCells_ = new List<NavGridCell>();

	// Displayed when the player can place it there
	protected GraphicSceneObject canOverlay_;
	
	// Displayed when the player cannot place it there
	protected GraphicSceneObject cannotOverlay_;
	
	// Displayed on other cells to be blocked off by the tower
	protected List<GraphicSceneObject> cellOverlays_ = new List<GraphicSceneObject>();
	
	/// <summary>
	/// Guards onCancelled and onClosed so the close or cancel callback and the path refresh run at
	/// most once.
	/// </summary>
	protected bool closed_;
	
	protected UiId uiId_;
	/// <summary>
	/// Result of the latest validation. updateOverlays saves the old value as prevCanBuild, which
	/// decides whether temporary objects must be torn down.
	/// </summary>
	protected bool canBuild_;
	
	protected bool hasMoney_;

  /// <summary>
  /// Holds the message from the most recent failed check. It is shown by onMousePressed and
  /// onMouseReleased when the build is refused.
  /// </summary>
  protected string cantBuildMsg_;

	/// <summary>
	/// Cell under the build position at the end of the previous updateOverlays call. Matching it
	/// lets the path test be skipped while the cursor stays in one cell.
	/// </summary>
	protected NavGridCell lastCell_;
	protected NavGridCellObject tempObstacle_;
	protected NavGridGoalObject tempGoal_;
	protected NavGridNoWallObject tempNoWall_;
	
  /// <summary>
  /// Static scratch list shared by all instances. It is filled and cleared within one
  /// updateOverlays call.
  /// </summary>
  private static List<CollisionShape> Shapes = new List<CollisionShape>();

	// The current attack speed ratio
	protected float atkSpdRatio_ = 1.0f;
  
  /// <summary>
  /// Until a press, release or out event arrives, update calls onMouseUp every frame so the preview
  /// keeps following the cursor.
  /// </summary>
  protected bool hasReleasedMouse_ = false;
	
	/// <summary>
	/// Static scratch position, overwritten before each use.
	/// </summary>
	private static Vector2 CellPos;
	
  /// <summary>
  /// Builds square outline graphics for the three grid shapes, with half-extents computed from the
  /// cell size. For example, if GRID_CELL_SIZE were 16, the radii would be ceil(8+2)=10,
  /// ceil(15)=15 and ceil(23)=23.
  /// </summary>
  static Dictionary<NavGridCellObjectAreaType,VectorArt> CreateOverlays(Color color)
  {
    var result = new Dictionary<NavGridCellObjectAreaType,VectorArt>();

    int radius = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 0.5f + 2);
    
			Color innerColor = ColorUtil.DarkenedCopy(color, 0.25f);
			Color innerFadedColor = ColorUtil.CreateColor(innerColor, 0.25f);
			
    VectorArt val = new VectorArt(-radius, radius, -radius, radius,
      color, 1.0f, innerFadedColor);
    result.Add(NavGridCellObjectAreaType.ONE_BY_ONE, val);
    
    radius = Mathf.CeilToInt(Game.GRID_CELL_SIZE - 1);
    val = new VectorArt(-radius, radius, -radius, radius,
      color, 1.0f, innerFadedColor);
    result.Add(NavGridCellObjectAreaType.TWO_BY_TWO, val);
    
    radius = Mathf.CeilToInt(Game.GRID_CELL_SIZE * 1.5f - 1);
    val = new VectorArt(-radius, radius, -radius, radius,
      color, 1.0f, innerFadedColor);
    result.Add(NavGridCellObjectAreaType.THREE_BY_THREE, val);
    
    return result;
  }
  
  /// <summary>
  /// Only the even-sized TWO_BY_TWO shape gets a nonzero offset, half a cell subtracted on both
  /// axes; the odd-sized shapes use zero.
  /// </summary>
  static Dictionary<NavGridCellObjectAreaType,Vector2> CreateOffsets()
  {
    var result = new Dictionary<NavGridCellObjectAreaType,Vector2>();
    
    result.Add(NavGridCellObjectAreaType.ONE_BY_ONE, Vector2Util.ZERO);

    Vector2 val = new Vector2(-Game.GRID_CELL_SIZE*0.5f, -Game.GRID_CELL_SIZE*0.5f);
    result.Add(NavGridCellObjectAreaType.TWO_BY_TWO, val);
    
    result.Add(NavGridCellObjectAreaType.THREE_BY_THREE, Vector2Util.ZERO);
    
    return result;
  }
  
  
  
  public TowerType getType() {
    return type_;
  }
  
  /// <summary>
  /// Animation time for the preview shape is scaled by atkSpdRatio_, so it plays slower in sectors
  /// that lower attack speed. Paths are redrawn every frame while the builder is open.
  /// </summary>
  public virtual void update(float elapsedTime) {
    if (!hasReleasedMouse_) {
      // run this here so there is time to handle other inputs
      onMouseUp();
    }
    if (!closed_) {
      if (towerShape_ != null) {
        towerShape_.update(elapsedTime*atkSpdRatio_);
      }
      gameMapRef_.showPaths();
    }
  }

	/// <summary>
	/// These tables have keys only for the three grid shapes; the constructor indexes them with
	/// type.gridShape_, so any other shape throws KeyNotFoundException.
	/// </summary>
	internal static Dictionary<NavGridCellObjectAreaType,VectorArt> CanOverlays
		= CreateOverlays( ColorUtil.LIGHT_GREEN );

	internal static Dictionary<NavGridCellObjectAreaType,VectorArt> CannotOverlays
		= CreateOverlays( ColorUtil.RED );

	internal static Dictionary<NavGridCellObjectAreaType,Vector2> BuildOffsets
		= CreateOffsets();

	internal TowerBuilder( TowerType type, uint cost, bool displayInfo, bool canBuild,
	  TowerMgr towerMgrRef, Game gameRef, Action<Vector2,TowerType,uint> onBuild,
	  Action onClose, Action onCancel) : this(type, cost, displayInfo, canBuild,
	  towerMgrRef, gameRef, onBuild, onClose, onCancel, true) {
  }
  
  /// <summary>
  /// With showOnCreation false the initial updateOverlays is skipped, and nothing is drawn until
  /// the first input event or update poll.
  /// </summary>
  internal TowerBuilder( TowerType type, uint cost, bool displayInfo, bool canBuild,
	  TowerMgr towerMgrRef, Game gameRef, Action<Vector2,TowerType,uint> onBuild,
	  Action onClose, Action onCancel, bool showOnCreation) {
		towerMgrRef_ = towerMgrRef;
		gameMapRef_ = GameMgr.Instance.getGameMap();
	  gameRef_ = gameRef;
	  onBuild_ = onBuild;
	  onClose_ = onClose;
	  onCancel_ = onCancel;
		
		// Keep a reference for future use
		type_ = type;
		
		closed_ = false;
		
		// stell the builder what it costs before creation
		cost_ = cost;
		
		hasMoney_ = gameRef_.canPay(cost_);
		
	  atkSpdRatio_ = 1.0f;
		
		canBuild_ = canBuild;  // initial state
		
		currCell_ = null;

		Math.AABBox combatAreaDims = Scene.ViewportType.COMBAT_AREA.getDims();
		area_ = new CollisionPoly(combatAreaDims);
		
		// Add interaction near top so we can have control over selection first
		interObj_ = new InteractiveObject( area_,
				SceneType.COMBAT, ZGroup.CELL_SELECTION, 0,
				InputGroup.GAMEPLAY.flag_, false, onMousePressed, onMouseUp,
				onMouseOut, onMouseDown, onMouseDownOut, onMouseReleased,
				onMouseReleasedOut );
		// Removed again in closeUi and freed in free.
		InputMgr.Instance.addInteractiveObject( interObj_ );

		
		// Needs to be manually added at a higher priority
		InputMgr.Instance.addInputActionListener( InputAction.ESCAPE,
				InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled );
		// Escape and right mouse both cancel. These listeners are removed only in free, not in
		// closeUi.
		InputMgr.Instance.addInputActionListener( InputAction.RIGHT_MOUSE,
				InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled );
		
		// Overlays indicate if we can or cannot place here
		Graphic gfx = CanOverlays[type.gridShape_];
		canOverlay_ = new GraphicSceneObject( gfx,  SceneType.COMBAT, ZGroup.TOWER_OVERLAYS );
		
		gfx = CannotOverlays[type.gridShape_];
		// Both indicators stay in the scene for the builder's lifetime; updateOverlays makes at
		// most one of them visible.
		cannotOverlay_ = new GraphicSceneObject( gfx,  SceneType.COMBAT, ZGroup.TOWER_OVERLAYS );
		
		SceneMgr.Instance.addSceneObject( canOverlay_ );
		SceneMgr.Instance.addSceneObject( cannotOverlay_ );
		
		buildOffset_ = BuildOffsets[type.gridShape_];
		
		// Initialize unactive
		canOverlay_.setVisible( false );
		cannotOverlay_.setVisible( false );
		
		if (displayInfo) {
			UiMgr uiMgr = GameMgr.Instance.getUiMgr();
			// uiId_ stays null when displayInfo is false, which closeUi checks before clearing.
			uiId_ = uiMgr.displayTowerBuildInfo( type );
		}
		
		mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace( mousePos_,
				ViewportType.COMBAT_AREA );
		mousePos_ += buildOffset_;
		if (showOnCreation) {
		  updateOverlays( mousePos_ );
		}
	}
	
	// Called when no longer selected before
	public bool onCancelled() {
	  // Parameterless form used by free; the action and state arguments are not read.
	  return onCancelled(null, null);
	}
	
	public bool onCancelled(
	    InputAction action, InputState state){
	  if (!closed_) {
		  closeUi();
		  onCancel_();
		  gameMapRef_.updatePaths();
		}
		return true;
	}
	
	// Called when close happens for some other reason
	  public void onClosed(){
	  if (!closed_) {
		  closeUi();
		  // Unlike a cancel, this runs the close callback, which is what onMouseReleased uses
		  // after a successful build.
		  onClose_();
		  gameMapRef_.updatePaths();
		}
	}
	
	private void closeUi() {
		// Set first so that any later cancel or close call does nothing.
		closed_ = true;
		
		// Remove interactivity
		InputMgr.Instance.removeInteractiveObject( interObj_ );
		
		// Hide Overlays
		cleanOverlays();
		
		// Clean info
		if (uiId_ != null) {
		  UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		  uiMgr.clearInfo( uiId_ );
		}
		
		// Clean tile object
		if (tempObstacle_ != null) {
		  lastCell_ = null;
		  tempObstacle_.free();
		  tempObstacle_ = null;
		}
		
		// Clean goal object
		if (tempGoal_ != null) {
		  lastCell_ = null;
		  tempGoal_.free();
		  tempGoal_ = null;
		  
		  // The no-wall object is always created and freed together with the goal object, so only
		  // tempGoal_ is tested.
		  tempNoWall_.free();
		  tempNoWall_ = null;
		}
	}
	
	/// <summary>
	/// Hover handler; also polled from update until hasReleasedMouse_ is set.
	/// </summary>
	protected virtual void onMouseUp() {
	  mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace( mousePos_,
				ViewportType.COMBAT_AREA );
		mousePos_.x += buildOffset_.x;
		mousePos_.y += buildOffset_.y;
		
    updateOverlays(mousePos_);
	}
	
	protected virtual void onMouseOut() {
    hasReleasedMouse_ = true;
	  mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace( mousePos_,
				ViewportType.COMBAT_AREA );
		mousePos_.x += buildOffset_.x;
		mousePos_.y += buildOffset_.y;
    updateOverlays(mousePos_);
    // Dropping currCell_ means a press that leaves the area can no longer complete a build.
    currCell_ = null;
	}
	
	protected virtual void onMousePressed() {
    hasReleasedMouse_ = true;
	  mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace( mousePos_,
				ViewportType.COMBAT_AREA );
		mousePos_.x += buildOffset_.x;
		mousePos_.y += buildOffset_.y;

    updateOverlays(mousePos_);
		
		if (canBuild_) {
			// Records the pressed cell. onMouseDown and onMouseReleased only build if the cursor
			// is still in this cell.
			currCell_ = towerMgrRef_.previewGridRef_.getCell( mousePos_ );
		} else {
			currCell_ = null;
	    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		  uiMgr.displayLogMsg( cantBuildMsg_, MsgType.ERROR );
		    
		  SoundMgr.Instance.playSound( GameMgr.GetErrorSnd(), 100 );
		}
	}

	protected virtual void onMouseDown() {
	  mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace( mousePos_,
				ViewportType.COMBAT_AREA );
		mousePos_.x += buildOffset_.x;
		mousePos_.y += buildOffset_.y;

    updateOverlays(mousePos_);
		// While dragging, moving into another cell or becoming invalid cancels the pending build.
		if (currCell_ != null) {
			if (canBuild_) {
				NavGridCell cell = towerMgrRef_.previewGridRef_.getCell( mousePos_ );
				if (cell != currCell_) {
					currCell_ = null;
				}
			} else {
				currCell_ = null;
			}
		}
	}
	
	protected virtual void onMouseDownOut() {
		onMouseOut();
	}
	
	protected virtual void onMouseReleased() {
    hasReleasedMouse_ = true;
	  mousePos_ = InputMgr.Instance.getMousePosition();
		mousePos_ = SceneMgr.Instance.toViewportSpace( mousePos_,
				ViewportType.COMBAT_AREA );
		mousePos_.x += buildOffset_.x;
		mousePos_.y += buildOffset_.y;
		
		updateOverlays(mousePos_);
		if (currCell_ != null) {
			if (canBuild_) {
				NavGridCell cell = towerMgrRef_.previewGridRef_.getCell( mousePos_ );
				// Example: press in cell A and release in cell A builds. Press in A, drag to B and
				// back to A fails, because currCell_ was already cleared in B.
				if (cell == currCell_) {
				  // Success!!!!
				  if (atkSpdRatio_ < 0.9f) {
				    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		        uiMgr.displayLogMsg( "Tower programs decelerate in Spd Down sectors", 
		          MsgType.INFO );
				  }
				  
					// Receives the offset-adjusted position, not the raw cursor position.
					onBuild_( mousePos_, type_, cost_ );
					
					// Close UI and call done
					onClosed();
					
				} else {
					currCell_ = null;
				}
			} else {
				currCell_ = null;
		    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
		    uiMgr.displayLogMsg( cantBuildMsg_, MsgType.ERROR );
		    
		    SoundMgr.Instance.playSound( GameMgr.GetErrorSnd(), 100 );
			}
		}
	}
	
	protected virtual void onMouseReleasedOut() {
		onMouseOut();
	}
	
	// Show overlays should also check to see if those things can be built
	protected void updateOverlays( Vector2 buildPos ) {
		cleanOverlays();
		
		if (tempObstacle_ != null) {
		  // The builder's own obstacle is disabled during the checks. It is re-enabled only when
		  // the cursor stays in the same cell and money was already available; otherwise it is
		  // freed, replaced or left disabled below.
		  tempObstacle_.disable();
		}

		// Keep track of status before checks
		bool prevCanBuild = canBuild_;
		bool prevHasMoney = hasMoney_;
		
		// if we moved, clean the additional blocking objects
    NavGridCell cell = towerMgrRef_.previewGridRef_.getCell( buildPos );
		
		// Assume we can build and shouldn't display info
		canBuild_ = true;
		
		
		// The checks run in order: money, area lookup, base cells, spawn cells, combat area
		// bounds, existing towers, obstacles, then the path test. The first failure sets canBuild_
		// false and its message, and later checks are skipped.
		hasMoney_ = gameRef_.canPay( cost_ );
	  if (!hasMoney_) {
	    canBuild_ = false;
	    cantBuildMsg_ = "Not enough data credits";
	  } else if (towerMgrRef_.previewGridRef_.getCellsInArea(buildPos, type_.gridShape_,
	      ref currCells_)) {
	    int max = currCells_.Count;
	    
	    Base baseRef = GameMgr.Instance.getGameMap().getBaseRef();
	    baseCells_ = baseRef.getPreviewCells();
	    // An empty cell list leaves canBuild_ false without setting a new message, so
	    // cantBuildMsg_ keeps its earlier text.
	    canBuild_ = (max > 0);

	    for (int i=0; i<max; i++) {
	      NavGridCell currCell = currCells_[i];
			  int index = baseCells_.IndexOf(currCell);
			  if (index >= 0) {
			    canBuild_ = false;
	        cantBuildMsg_ = "Cannot install on data server";
			    break;
			  }
			}
			
			baseCells_.Clear();
			
			if (canBuild_) {
	      List<NavGridCell> spawnPointPreviewCells = GameMgr.Instance.getGameMap().getSpawnPointPreviewCells();
	      for (int i=0; i<max; i++) {
	        NavGridCell currCell = currCells_[i];
			    int index = spawnPointPreviewCells.IndexOf(currCell);
			    if (index >= 0) {
			      canBuild_ = false;
	          cantBuildMsg_ = "Cannot install on spawn locations";
	          break;
	        }
			  }
			}
			
			// Towers must all be within the combat area viewport
			if (canBuild_) {
			  for (int i=0; i<max; i++) {
			    NavGridCell testCell = currCells_[i];
			    
			    CellPos = testCell.getPosition();
			    if (!area_.containsPos( CellPos )) {
			      canBuild_ = false;
	          cantBuildMsg_ = "Cannot install in that sector";
			      break;
			    }
			  }
			}

			if (canBuild_) {
			  for (int i=0; i<max; i++) {
			    NavGridCell testCell = currCells_[i];
				
				  // check previous towers must not be there
				  if (!towerMgrRef_.canBuildOnCell( testCell ) ) {
						canBuild_ = false;
	          cantBuildMsg_ = "Cannot install on tower programs";
				    break;
				  }
			  }
		  }

    	if (canBuild_) {
	      for (int i=0; i<max; i++) {
		      NavGridCell testCell = currCells_[i];
			    
		      if (testCell.isObstacle()) {
		        canBuild_ = false;
	          cantBuildMsg_ = "Cannot install in that sector";
		        break;
		      }
			  }
			}

      // make a temporary obstacle in the area
      bool towerDecoy = (type_ == TowerType.DECOY_TOWER);
      // Only obstacle towers and the decoy affect pathing. Obstacles place an area object over the
      // shape, while the decoy places a goal and a no-wall object at the cell's position. In both
      // cases isWalled decides whether the path is blocked.
      if (type_.obstacle_ || towerDecoy) {
        if (canBuild_) {
          // check to see if it blocked the path
          bool failedPath;
          // In the same cell as last time, the path test is redone only if money was lacking
          // before, since no temporary object was built then. Otherwise the earlier result and
          // obstacle are restored.
          if (lastCell_ != null && cell == lastCell_) {
            if (!prevHasMoney) {
              if (towerDecoy) {
                if (tempGoal_ != null) {
                  tempGoal_.free();
                  tempNoWall_.free();
                }
                CellPos = cell.getPosition();
                tempGoal_ = towerMgrRef_.previewGridRef_.createGoalObject(CellPos, false);
                tempNoWall_ = towerMgrRef_.previewGridRef_.createNoWallObject(CellPos);
                failedPath = towerMgrRef_.previewGridRef_.isWalled();
              } else {
                if (tempObstacle_ != null) {
                  tempObstacle_.free();
                }
                tempObstacle_ = new NavGridCellObjectArea( towerMgrRef_.previewGridRef_,
                    buildPos, type_.gridShape_, 1000,1000);
                failedPath = towerMgrRef_.previewGridRef_.isWalled();
              }
              // A blocking placement is refused, and its temporary objects are removed so the
              // preview grid is unblocked again.
              if (failedPath) {
                canBuild_ = false;
                cantBuildMsg_ = "Cannot block path";
                if (towerDecoy) {
                  tempGoal_.free();
	                tempGoal_ = null;
	                tempNoWall_.free();
	                tempNoWall_ = null;
                } else {
                  tempObstacle_.free();
                  tempObstacle_ = null;
                }
              } else {
  					    gameMapRef_.updatePaths();
              }
            } else {
              canBuild_ = prevCanBuild;
              if (tempObstacle_ != null) {
                tempObstacle_.enable();
              }
            }

          } else {
            if (towerDecoy) {
              if (tempGoal_ != null) {
                tempGoal_.free();
                tempNoWall_.free();
              }
              CellPos = cell.getPosition();
              tempGoal_ = towerMgrRef_.previewGridRef_.createGoalObject(CellPos, false);
              tempNoWall_ = towerMgrRef_.previewGridRef_.createNoWallObject(CellPos);
              failedPath = towerMgrRef_.previewGridRef_.isWalled();
            } else {
              if (tempObstacle_ != null) {
                tempObstacle_.free();
              }
              tempObstacle_ = new NavGridCellObjectArea( towerMgrRef_.previewGridRef_,
                  buildPos, type_.gridShape_, 1000,1000);
              failedPath = towerMgrRef_.previewGridRef_.isWalled();
            }
            
  					if (failedPath) {
  					  canBuild_ = false;
	            cantBuildMsg_ = "Cannot block path";
  					  if (towerDecoy) {
                tempGoal_.free();
	              tempGoal_ = null;
	              tempNoWall_.free();
	              tempNoWall_ = null;
	            } else {
	              tempObstacle_.free();
	              tempObstacle_ = null;
	            }
            }
					gameMapRef_.updatePaths();
				}

        } else if (prevCanBuild) {
			    // The placement just turned invalid, so temporary objects from the earlier valid
			    // state are removed and the paths are recomputed without them.
			    if (tempGoal_!= null) {
			      tempGoal_.free();
		        tempGoal_ = null;
		        tempNoWall_.free();
		        tempNoWall_ = null;
		      }
          if (tempObstacle_ != null) {
            tempObstacle_.free();
            tempObstacle_ = null;
          }
          gameMapRef_.updatePaths();
        }
      }
		} else {
		  // Reached when getCellsInArea reports failure, such as an area that falls off the grid.
		  canBuild_ = false;
	    cantBuildMsg_ = "Cannot install in that sector";
		  if (prevCanBuild) {

			  if (tempGoal_!= null) {
			    tempGoal_.free();
		      tempGoal_ = null;
		      tempNoWall_.free();
		      tempNoWall_ = null;
		    }
        if (tempObstacle_ != null) {
          tempObstacle_.free();
          tempObstacle_ = null;
        }
        gameMapRef_.updatePaths();
      }
		}
		
		// For a valid placement, stats are read over the union of the covered cells' collision
		// shapes for the ally team; otherwise a clone of the default snapshot is used.
		StatMgr statMgr = GameMgr.Instance.getStatMgr();
		StatSnapshot areaStats;
		if (canBuild_ && currCells_.Count > 0) {
		  int max = currCells_.Count;
		  for (int i=0; i<max; i++) {
		    NavGridCell currCell = currCells_[i];
		    CollisionShape cellShape = currCell.getCollisionShape();
		    Shapes.Add( cellShape );
		  }
		  CollisionShape area = new CollisionShapeAssembly( Shapes );

		  areaStats = statMgr.getAreaStatSnapshot( area, Team.ALLY );
		  Shapes.Clear();
		} else {
		  areaStats = StatSnapshot.DEFAULT_SNAPSHOT.Clone() as StatSnapshot;
		}
		
			atkSpdRatio_ = areaStats.getValue(StatType.ATK_SPD);
			// Amplifies the deviation from 1 by 1.5. Example: a raw ratio of 0.8 becomes 0.7, and
			// 1.2 becomes 1.3.
			atkSpdRatio_ = (atkSpdRatio_-1.0f)*1.5f + 1.0f;

		
		CellPos = towerMgrRef_.previewGridRef_.getAreaCenter( buildPos, type_.gridShape_ );
		
		// Range overlays come only from the first configuration, positioned at the area center.
		TowerConfiguration config = type_.configs_[0];
		if (config != null) {
		  cellOverlays_ = config.getOverlays(CellPos, areaStats);
		}

    // create or reposition visual representation of tower shape
    if (towerShape_ == null) {
      // Created once on the first call and afterwards only moved; freed in free.
      towerShape_ = type_.shapeBlueprint_.createTowerShape(CellPos, 0, ZGroup.OVERLAY);
    } else {
      towerShape_.moveTo(CellPos);
    }


		// Add the cell overlays no matter what, under eveything else
		int size = cellOverlays_.Count;
		for (int i=0; i<size; i++) {
		  GraphicSceneObject overlayPiece = cellOverlays_[i];
		  SceneMgr.Instance.addSceneObject( overlayPiece );
		}
		
		// Add the indicator
		if (canBuild_) {
			canOverlay_.setVisible( true );
			canOverlay_.moveTo( CellPos );
			
			// Both indicators are created in TOWER_OVERLAYS and moved to OVERLAY when shown.
			canOverlay_.setZGroup( ZGroup.OVERLAY );
		} else {
			cannotOverlay_.setVisible( true );
			cannotOverlay_.moveTo( CellPos );
			
			cannotOverlay_.setZGroup( ZGroup.OVERLAY );
		}
		
		
		// Clear the list so we don't free the tiles
		currCells_.Clear();

		// Stored for the same-cell check on the next call.
		lastCell_ = cell;
	}
	
	/// <summary>
	/// Frees the per-position cell overlays, while the two indicators are only hidden for reuse.
	/// </summary>
	protected void cleanOverlays() {
		ListUtil.ClearAndFree( cellOverlays_ );
		
		canOverlay_.setVisible( false );
		cannotOverlay_.setVisible( false );
	}
	
	/// <summary>
	/// Freeing an open builder goes through onCancelled, so it fires the cancel callback; an
	/// already closed builder skips it. The two indicator objects are freed last.
	/// </summary>
	public virtual void free() {
		// Get rid of buttons
		InputMgr.Instance.removeInputActionListener( InputAction.ESCAPE,
				InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled );
		InputMgr.Instance.removeInputActionListener( InputAction.RIGHT_MOUSE,
				InputState.PRESSED, InputGroup.GAMEPLAY.flag_, onCancelled );
		
		// Zero ourselves out
		onCancelled();
		
		cleanOverlays();
		
		if (tempObstacle_ != null) {
    	tempObstacle_.free();
    	tempObstacle_ = null;
    }
    if (tempGoal_ != null) {
      tempGoal_.free();
		  tempGoal_ = null;
		  tempNoWall_.free();
		  tempNoWall_ = null;
		}
		
		interObj_.free();
		
    if (towerShape_ != null) {
		  towerShape_.free();
		  towerShape_ = null;
		}
		canOverlay_.free();
		cannotOverlay_.free();
	}
}

/*============================================================================
 *  TowerBuilderId
 *==========================================================================*/
public class TowerBuilderId : ICloneable {
  /// <summary>
  /// Ids start at 0 and increase by one for each construction.
  /// </summary>
  static int NextId_ = 0;
  
  internal int id_;
  
  internal TowerBuilderId() {
    id_ = NextId_++;
  }
  
  /// <summary>
  /// Used only by Clone, which yields a separate object carrying the same id.
  /// </summary>
  private TowerBuilderId(TowerBuilderId o) {
    id_ = o.id_;
  }
  
  public object Clone() {
    var val = new TowerBuilderId(this);
    
    return val;
  }
}
}
