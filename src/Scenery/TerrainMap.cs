/*
 * Builds ground terrain from a text map description, draws it, and answers height and slope
 * queries against it. LoadMap splits the text into lines. Obstacle lines become bounding boxes.
 * Water lines are gathered in WaterDefinitions and later turned into WaterSurface objects. Every
 * other non-empty line becomes a TerrainTile holding a square height grid and, for visible tiles,
 * a mesh built by BuildGroundVertices and BuildGroundIndices. Normals along edges shared by
 * neighbouring tiles are summed and then normalized. Draw renders tiles in view, fills empty cells
 * near the camera with a flat filler quad, and renders water in view. GetHeightAt and GetSlope
 * read the same height grids.
 */
namespace Scenery {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Simulation2;
	using JalnoNex;
	/// <summary>
	/// Tile cells are addressed by integer coordinates. Height lookup and filler drawing treat a
	/// cell as 3936 world units wide and centred on Cell * 3936, with bounds reaching 1968 units
	/// each way.
	/// </summary>
	class TerrainMap {
		TerrainTile[] tiles;
		Obstacle[] obstacles;
		WaterSurface[] waterSurfaces;
		SimulationContext context;
		GraphicsDevice device;
		ContentManager content;
		Effect effect;
		Texture2D[] groundTextures;
		Texture2D waterTexture;
		Texture2D waterReflection;
		Texture2D waterBump;
		/// <summary>
		/// A single box reused by DrawFillerTiles and moved from cell to cell. LoadMap fixes its Y
		/// range at -10..10.
		/// </summary>
		BoundingBox fillerBounds;
		/// <summary>
		/// One flat quad shared by every filler cell and placed per cell through the world matrix.
		/// </summary>
		VertexMultitextured[] fillerVertices;
		int[] fillerIndices;
		/// <summary>
		/// Scale for each entry of groundTextures, with the same index. It is sent to the effect
		/// together with its texture.
		/// </summary>
		float[] textureScales;
		Vector2 fillerCell;
		Vector3 fillerPosition;
		/// <summary>
		/// obstacleCount and tileCount are first used to size the arrays, then reset and reused as
		/// write positions. After LoadMap they equal the number of entries filled. waterCount sizes
		/// waterSurfaces.
		/// </summary>
		ushort obstacleCount, waterCount, tileCount;
		/// <summary>
		/// When true, GetHeightAt returns 0 without looking at tiles or obstacles.
		/// </summary>
		public bool HeightLookupDisabled;
		/// <summary>
		/// Collects water lines while the map is parsed. It is set to null once the water surfaces
		/// are built.
		/// </summary>
		public string WaterDefinitions;
		/// <summary>
		/// Set on every Draw: WaterVisible tells whether any water surface was in the frustum, and
		/// WaterHeight is GetParameter(1) of the last such surface in array order.
		/// </summary>
		public bool WaterVisible;
		public float WaterHeight;

		/// <summary>
		/// Only stores the shared services and defaults. Nothing is loaded until LoadMap.
		/// WaterDefinitions starts as the Text48 string so that water lines can be appended to it.
		/// </summary>
		public TerrainMap(GraphicsDevice graphicsDevice, ContentManager contentManager, SimulationContext simulationContext) {
			context = simulationContext;
			content = contentManager;
			device = graphicsDevice;
			fillerCell = Vector2.Zero;
			fillerPosition = Vector3.Zero;
			obstacleCount = waterCount = tileCount = 0;
			HeightLookupDisabled = false;
			WaterDefinitions = Resources.StringTable.Text48();
			WaterVisible = false;
			WaterHeight = 0f;
		}

		/// <summary>
		/// Map format: lines are split on '\n' and fields on '/'. A first field equal to Text184
		/// marks an obstacle, with min x,y,z then max x,y,z. Text391 marks a water line. Any other
		/// non-empty first field starts a tile: cell X, cell Y, cell size, a mesh flag, a height
		/// list separated by '_', and an optional list of squares to skip.
		/// </summary>
		public void LoadMap(string mapData) {
			int i, j;
			// All three water textures load the same asset here. SetWaterTextures can later
			// replace two of them.
			waterReflection = content.Load<Texture2D>( Resources.StringTable.Text318() );
			waterTexture = content.Load<Texture2D>( Resources.StringTable.Text318() );
			waterBump = content.Load<Texture2D>( Resources.StringTable.Text318() );
			fillerBounds = new BoundingBox( new Vector3( 0, -10, 0 ), new Vector3( 0, 10, 0 ) );
			// The effect is created from raw bytes read from a file path, not through the
			// ContentManager.
			byte[] efff = System.IO.File.ReadAllBytes( Resources.StringTable.Text403() );
			effect = new Effect( device, efff );
			// These lists get one entry per tile, in tile order, with null for tiles without a
			// mesh. This keeps index c aligned with tiles[c] for the seam pass and the final copy.
			List<VertexMultitextured[]> vertexLists = new List<VertexMultitextured[]>();// temp pole polí vertexů
			List<int[]> indexLists = new List<int[]>();// temp pole polí indexů
			// If mapData equals the Text48 string, no tiles are made and tiles stays null. Draw
			// and GetHeightAt check for that. The filler quad and water are still set up below.
			if ( mapData != Resources.StringTable.Text48() ) {
				Vector3 Pocats = Vector3.Zero;
				int _deleniStran = 5;// pocet bodu terenu na strane
				float velCtverce = 0;
				string[] radek = mapData.Split( '\n' );// roztrhání vstupního souboru na jednotlivé řádky
				// Counts every 'm' and 'v' character in the whole text. The array sizes are right
				// only if each such character starts its own obstacle or water line and the text
				// ends with '\n'. Example: 11 split parts with 2 'm' and 1 'v' give 11 - 1 - 2 - 1
				// = 7 tiles.
				obstacleCount = (ushort) ( mapData.Split( 'm' ).Length - 1 );
				waterCount = (ushort) ( mapData.Split( 'v' ).Length - 1 );
				tileCount = (ushort) ( radek.Length - 1 - obstacleCount - waterCount );
				obstacles = new Obstacle[ obstacleCount ];
				tiles = new TerrainTile[ tileCount ];
				tileCount = 0;
				obstacleCount = 0;
				ushort textura = 0;
				List<TileTextureEntry> vodniPlochy = new List<TileTextureEntry>();
				for ( uint x = 0; x < radek.Length; x++ ) {
					if ( radek[ x ] != Resources.StringTable.Text48() ) {
						string[] kousek = radek[ x ].Split( '/' );
						if ( kousek[ 0 ] == Resources.StringTable.Text184() ) {//modele
							obstacles[ obstacleCount ] = new Obstacle();
							obstacles[ obstacleCount ].Bounds = new BoundingBox();
							// Y is widened by 20 on both sides. GetHeightAt later subtracts this
							// back out by returning Min.Y + 20.
							obstacles[ obstacleCount ].Bounds.Min = new Vector3( (float) Convert.ToInt32( kousek[ 1 ] ), Convert.ToInt16( kousek[ 2 ] ) - 20, (float) Convert.ToInt32( kousek[ 3 ] ) );
							obstacles[ obstacleCount ].Bounds.Max = new Vector3( (float) Convert.ToInt32( kousek[ 4 ] ), Convert.ToInt16( kousek[ 5 ] ) + 20, (float) Convert.ToInt32( kousek[ 6 ] ) );
							obstacleCount++;
						} else if ( kousek[ 0 ] == Resources.StringTable.Text391() ) {
							// The line is kept whole. It is parsed after all tiles are built, by
							// splitting WaterDefinitions on '\n'.
							WaterDefinitions += radek[ x ] + Resources.StringTable.Text343();
						} else if ( kousek[ 0 ] != Resources.StringTable.Text48() ) {
							TerrainTile pom = new TerrainTile();
							pom.Cell = new Vector2( Convert.ToInt16( kousek[ 0 ] ), Convert.ToInt16( kousek[ 1 ] ) );
							pom.CellSize = Convert.ToSingle( kousek[ 2 ] );
							// The tile is invisible only when field 3 equals Text404. It still
							// provides heights.
							pom.HasMesh = ( kousek[ 3 ] == Resources.StringTable.Text404() ) ? false : true;
							// Grid points per side. Example: cell size 25 gives 100 / 25 + 1 = 5
							// points and 4 squares per side, while cell size 100 gives 2 points, a
							// single square.
							_deleniStran = (int) ( 100 / pom.CellSize ) + 1;
							pom.Heights = new float[ _deleniStran, _deleniStran ];
							// Pocats is the tile centre in world units. velCtverce is the spacing
							// between grid points.
							velCtverce = pom.CellSize * Simulation2.SimConstants.InchesPerMeter;
							Pocats.X = pom.Cell.X * 100 * Simulation2.SimConstants.InchesPerMeter;
							Pocats.Z = pom.Cell.Y * 100 * Simulation2.SimConstants.InchesPerMeter;
							// Y is 0 for now. UpdateTileHeightBounds later widens the box to cover
							// the heights.
							Vector3 min = new Vector3( Pocats.X - 1968, 0, Pocats.Z - 1968 );
							Vector3 max = new Vector3( Pocats.X + 1968, 0, Pocats.Z + 1968 );
							pom.Bounds = new BoundingBox( min, max );
							string[] sous = kousek[ 4 ].Split( '_' );
							Vector4[,] DruhTextury = new Vector4[ _deleniStran, _deleniStran ];
							List<ushort> Textury = new List<ushort>();
							ushort tpozice = 0;
							ushort ppozice = 0;
							// The optional sixth field is stored against the tile's Cell. It is
							// looked up again below by matching Cell.
							if ( kousek.Length >= 6 ) {
								string[] outasite = kousek[ 5 ].Split( '_' );
								TileTextureEntry nas = new TileTextureEntry();
								nas.Cell = pom.Cell;
								nas.TextureIds = new int[ outasite.Length ];
								for ( int y = 0; y < outasite.Length; y++ ) nas.TextureIds[ y ] = Convert.ToInt16( outasite[ y ] );
								vodniPlochy.Add( nas );
							}
							// Heights are read with z outer and xq inner, so the list gives one
							// full row along X before the next Z. Heights are stored as [x, z].
							if ( pom.HasMesh ) {// normální
								ppozice = 0;
								for ( int z = 0; z < _deleniStran; z++ ) {
									for ( int xq = 0; xq < _deleniStran; xq++ ) {
										string[] l = sous[ ppozice++ ].Split( ';' );
										pom.Heights[ xq, z ] = Convert.ToSingle( l[ 0 ] );
										DruhTextury[ xq, z ] = Vector4.Zero;
										// An entry written as "height;id" sets a new texture id. A
										// bare height reuses the last explicit id through tpozice,
										// so one id covers a run of points.
										if ( l.Length > 1 ) {//když první textura
											textura = Convert.ToUInt16( l[ 1 ] );
											tpozice = textura;
										} else textura = tpozice;
										// Each distinct id takes the next slot in Textury. The
										// slot number selects a one-hot weight channel. Example:
										// ids 3, 3, 7 give slots [3, 7] and weights X, X, Y.
										if ( !Textury.Contains( textura ) ) {// není tato textura už obsazena? pokud je, vyplním druhy textur
											// Once Textury holds more than four ids, any further
											// new id is replaced by the id in slot 0.
											if ( Textury.Count > 4 ) textura = Textury[ 0 ];
											else Textury.Add( textura );
										}
										for ( ushort w = 0; w < Textury.Count; w++ ) {
											if ( Textury[ w ] == textura ) DruhTextury[ xq, z ] = GetTextureChannel( w );
										}
									}
								}
								int[] pomz = null;
								// The loop runs backwards without breaking, so the earliest
								// matching entry for this cell is the one that wins.
								for ( int i1 = vodniPlochy.Count - 1; i1 >= 0; i1-- ) if ( vodniPlochy[ i1 ].Cell == pom.Cell ) pomz = vodniPlochy[ i1 ].TextureIds;
								int pom215 = _deleniStran * _deleniStran;
								pom.TextureIndices = Textury.ToArray();
								// The index budget is side² × 6. BuildGroundIndices takes off 6
								// for each skipped square.
								int pom212 = pom215 * 6;
								vertexLists.Add( BuildGroundVertices( pom215, _deleniStran, velCtverce, pom.Heights, DruhTextury, Pocats ) );
								indexLists.Add( BuildGroundIndices( pom212, _deleniStran, pomz ) );
								// Per-tile normals are computed here. The seam pass below then
								// adds normals from neighbouring tiles.
								vertexLists[ vertexLists.Count - 1 ] = GeometryUtil.RecalculateNormalsMultitextured( vertexLists[ vertexLists.Count - 1 ], indexLists[ indexLists.Count - 1 ] );
							} else {// pro neviditelný standardní pozemek
								// Invisible tiles keep only heights for GetHeightAt. The null list
								// entries keep indices aligned.
								ppozice = 0;
								for ( int yq = 0; yq < _deleniStran; yq++ ) {
									for ( int xw = 0; xw < _deleniStran; xw++ ) {
										string[] pomch = sous[ ppozice++ ].Split( ';' );
										pom.Heights[ xw, yq ] = Convert.ToSingle( pomch[ 0 ] );
									}
								}
								vertexLists.Add( null );
								indexLists.Add( null );
							}
							tiles[ tileCount ] = pom;
							tileCount++;
						}
					}
				}
				// Stores "y<sep>x" keys so each unordered pair of tiles is processed once.
				List<string> jou = new List<string>();
				for ( ushort y = 0; y < tiles.Length; y++ ) {
					for ( ushort x = 0; x < tiles.Length; x++ ) {
						// Only pairs of tiles with meshes and cells less than 2 apart are
						// considered.
						if ( x != y && Vector2.Distance( tiles[ y ].Cell, tiles[ x ].Cell ) < 2f && !jou.Contains( y + Resources.StringTable.Text405() + x ) && !jou.Contains( x + Resources.StringTable.Text405() + y ) && tiles[ y ].HasMesh && tiles[ x ].HasMesh ) {
							jou.Add( y + Resources.StringTable.Text405() + x );
							// The result is compared with 0, 90, 180 and 270. Each value picks
							// which edge of tile y meets which edge of tile x.
							float rozdil = GeometryUtil.ComputeBearing2D( tiles[ y ].Cell, tiles[ x ].Cell );// odchylka od osy x
							ushort uk = 0, uh = 0;
							ushort uy = 0;
							ushort jeden = (ushort) vertexLists[ y ].Length;
							ushort stranky = (ushort) ( 100f / tiles[ y ].CellSize + 1 );
							// Seams are joined only when both grids have the same point count.
							// Otherwise the edge vertices would not line up one to one.
							if ( tiles[ y ].CellSize == tiles[ x ].CellSize ) {
								// Vertex index is row * side + column, with the row running along
								// Z. A step of 1 walks a row, and a step of stranky walks a
								// column. Example with side 5 and 25 vertices: case 0 pairs
								// indices 0..4 of y with 20..24 of x.
								if ( rozdil == 0f ) {
									uk = 0;
									uh = (ushort) ( jeden - stranky );
									uy = 1;
								} else if ( rozdil == 90f ) {
									uk = 0;
									uh = (ushort) ( stranky - 1 );
									uy = stranky;
								} else if ( rozdil == 180f ) {
									uk = (ushort) ( jeden - stranky );
									uh = 0;
									uy = 1;
								} else if ( rozdil == 270f ) {
									uk = (ushort) ( stranky - 1 );
									uh = 0;
									uy = stranky;
								}
								for ( ushort c = 0; c < stranky; c++ ) {
									// q keeps y's original normal, so x receives y's value from
									// before the sum. Both vertices end with the same summed
									// normal.
									Vector3 q = vertexLists[ y ][ uk ].Normal;
									vertexLists[ y ][ uk ].Normal += vertexLists[ x ][ uh ].Normal;
									vertexLists[ x ][ uh ].Normal += q;
									uk += uy;
									uh += uy;
								}
							}
						}
					}
				}
				// Normalizing happens only after every seam has been summed, so each sum becomes a
				// unit vector once.
				for ( ushort c = 0; c < vertexLists.Count; c++ ) if ( vertexLists[ c ] != null ) {
					for ( ushort j1 = 0; j1 < vertexLists[ c ].Length; j1++ ) vertexLists[ c ][ j1 ].Normal.Normalize();
				}
				for ( ushort c = 0; c < tiles.Length; c++ ) {
					if ( tiles[ c ].HasMesh ) {
						tiles[ c ].Vertices = vertexLists[ c ];
						tiles[ c ].Indices = indexLists[ c ];
					}
				}
				//---texturovani/osvetlení
				groundTextures = new Texture2D[ 22 ];// textura pozemku(země, trávy, asfalt...)
				textureScales = new float[ 22 ];
				groundTextures[ 0 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.Text408() : Resources.StringTable.Text407() ) );
				groundTextures[ 1 ] = content.Load<Texture2D>( Resources.StringTable.Text409() );
				groundTextures[ 2 ] = content.Load<Texture2D>( Resources.StringTable.Text410() );
				groundTextures[ 3 ] = content.Load<Texture2D>( Resources.StringTable.Text411() );
				groundTextures[ 4 ] = content.Load<Texture2D>( Resources.StringTable.Text412() );
				groundTextures[ 5 ] = content.Load<Texture2D>( Resources.StringTable.Text413() );
				groundTextures[ 6 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.Text415() : Resources.StringTable.Text414() ) );
				groundTextures[ 7 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.Text417() : Resources.StringTable.Text416() ) );
				groundTextures[ 8 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.Text415() : Resources.StringTable.Text418() ) );
				groundTextures[ 9 ] = content.Load<Texture2D>( Resources.StringTable.Text419() );
				groundTextures[ 10 ] = content.Load<Texture2D>( Resources.StringTable.Text420() );
				groundTextures[ 11 ] = content.Load<Texture2D>( Resources.StringTable.Text421() );
				groundTextures[ 12 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.GetString423() : Resources.StringTable.Text422() ) );
				groundTextures[ 13 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.Text417() : Resources.StringTable.GetString424() ) );
				groundTextures[ 14 ] = content.Load<Texture2D>( Resources.StringTable.GetString425() );
				groundTextures[ 15 ] = content.Load<Texture2D>( Resources.StringTable.GetString426() );
				groundTextures[ 16 ] = content.Load<Texture2D>( Resources.StringTable.GetString427() );
				groundTextures[ 17 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.Text408() : Resources.StringTable.GetString428() ) );
				groundTextures[ 18 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.Text408() : Resources.StringTable.GetString429() ) );
				groundTextures[ 19 ] = content.Load<Texture2D>( Resources.StringTable.GetString430() );
				groundTextures[ 20 ] = content.Load<Texture2D>( Resources.StringTable.GetString431() );
				groundTextures[ 21 ] = content.Load<Texture2D>( Resources.StringTable.Text406() + ( context.Light.jeZima ? Resources.StringTable.GetString423() : Resources.StringTable.GetString432() ) );
				textureScales[ 0 ] = 1f;
				textureScales[ 1 ] = -.3f;
				textureScales[ 2 ] = 1.5f;
				textureScales[ 3 ] = .8f;
				textureScales[ 4 ] = .5f;
				textureScales[ 5 ] = .5f;
				textureScales[ 6 ] = .7f;
				textureScales[ 7 ] = .4f;
				textureScales[ 8 ] = .5f;
				textureScales[ 9 ] = 1f;
				textureScales[ 10 ] = 2f;
				textureScales[ 11 ] = .1f;
				textureScales[ 12 ] = context.Light.jeZima ? 1f : 1.8f;
				textureScales[ 13 ] = .5f;
				textureScales[ 14 ] = 1f;
				textureScales[ 15 ] = 1f;
				textureScales[ 16 ] = .35f;
				textureScales[ 17 ] = .65f;
				textureScales[ 18 ] = .8f;
				textureScales[ 19 ] = .25f;
				textureScales[ 20 ] = .45f;
				textureScales[ 21 ] = .45f;
				// Runs after all tiles exist so it can widen every tile's Y bounds.
				UpdateTileHeightBounds();
			}
			// The filler tile is a 2×2 grid, a single 3936-unit square at height -7 with all
			// weight on channel X. It therefore samples only texture slot 0, which DrawFillerTiles
			// binds to ground texture 0.
			float[,] pomnp = new float[ 2, 2 ];
			Vector4[,] pomnp2 = new Vector4[ 2, 2 ];
			pomnp[ 0, 0 ] = -7f;
			pomnp[ 0, 1 ] = -7f;
			pomnp[ 1, 0 ] = -7f;
			pomnp[ 1, 1 ] = -7f;
			pomnp2[ 0, 0 ] = new Vector4( 1f, 0f, 0f, 0f );
			pomnp2[ 0, 1 ] = new Vector4( 1f, 0f, 0f, 0f );
			pomnp2[ 1, 0 ] = new Vector4( 1f, 0f, 0f, 0f );
			pomnp2[ 1, 1 ] = new Vector4( 1f, 0f, 0f, 0f );
			fillerVertices = BuildGroundVertices( 4, 2, 3936, pomnp, pomnp2, Vector3.Zero );
			fillerIndices = BuildGroundIndices( 6, 2, (int[]) null );
			fillerVertices = GeometryUtil.RecalculateNormalsMultitextured( fillerVertices, fillerIndices );
			// Water line fields: 1 is the water type, 2 is the surface height, 3..5 are passed
			// through to WaterSurface, and 6..13 are X/Z pairs for four corners. All four corners
			// get field 2 as their Y.
			if ( WaterDefinitions != Resources.StringTable.Text48() && WaterDefinitions != null ) {
				string[] outasite = WaterDefinitions.Split( '\n' );
				// Each surface is stored at the index of its line within WaterDefinitions.
				waterSurfaces = new WaterSurface[ waterCount ];
				for ( i = 0; i < outasite.Length; i++ ) {
					if ( outasite[ i ] != Resources.StringTable.Text48() ) {
						string[] sous = outasite[ i ].Split( '/' );
						int typVody = Convert.ToInt16( sous[ 1 ] );
						float polohaPlochy = Convert.ToSingle( sous[ 2 ] );
						float sPlochy = Convert.ToSingle( sous[ 3 ] );
						float ePlochy = Convert.ToSingle( sous[ 4 ] );
						float vPlochy = Convert.ToSingle( sous[ 5 ] );
						Vector3[] pozice = new Vector3[ 4 ];
						pozice[ 0 ].X = Convert.ToInt32( sous[ 6 ] );
						pozice[ 0 ].Z = Convert.ToInt32( sous[ 7 ] );
						pozice[ 1 ].X = Convert.ToInt32( sous[ 8 ] );
						pozice[ 1 ].Z = Convert.ToInt32( sous[ 9 ] );
						pozice[ 2 ].X = Convert.ToInt32( sous[ 10 ] );
						pozice[ 2 ].Z = Convert.ToInt32( sous[ 11 ] );
						pozice[ 3 ].X = Convert.ToInt32( sous[ 12 ] );
						pozice[ 3 ].Z = Convert.ToInt32( sous[ 13 ] );
						for ( j = 0; j < pozice.Length; j++ ) pozice[ j ].Y = polohaPlochy;
						waterSurfaces[ i ] = new WaterSurface( device, content, context, pozice, typVody, polohaPlochy, sPlochy, ePlochy, vPlochy );
					}
				}
				WaterDefinitions = null;// uvolním další paměť
			}
		}

		/// <summary>
		/// Maps a texture slot 0..3 to a one-hot weight vector. Any other value returns all zeros,
		/// so that point gets no texture weight.
		/// </summary>
		public Vector4 GetTextureChannel( ushort channel ) {// pro texturu povrchu
			Vector4 q = Vector4.Zero;
			switch ( channel ) {
				case 0:
					q.X = 1f;
					break;
				case 1:
					q.Y = 1f;
					break;
				case 2:
					q.Z = 1f;
					break;
				case 3:
					q.W = 1f;
					break;
			}
			return q;
		}

		/// <summary>
		/// Lays out a square grid centred on offset. The vertex at row i and column j goes at index
		/// i * sideCount + j, with X at (j - (sideCount-1)/2) * squareSize. Example: side 5 puts
		/// columns at -2s..2s. Height comes from heights[j, i]. UVs grow by squareSize / 120 per
		/// step, so textures repeat every 120 units whatever the grid spacing. vertexCount must be
		/// at least sideCount².
		/// </summary>
		public VertexMultitextured[] BuildGroundVertices( int vertexCount, int sideCount, float squareSize, float[,] heights, Vector4[,] textureWeights, Vector3 offset ) {
			VertexMultitextured[] pom = new VertexMultitextured[ vertexCount ];
			Vector2 cislo = new Vector2( 0f );//textura celku, ne 1, ale dostane hodnoty 0.x - x.y
			float pomOdzadu = ( sideCount - 1f ) / 2f;
			for ( int i = 0; i < sideCount; i++ ) {
				for ( int j = 0; j < sideCount; j++ ) {
					Vector3 _pozice = new Vector3( ( j - pomOdzadu ) * squareSize, heights[ j, i ], ( i - pomOdzadu ) * squareSize ) + offset;
					cislo.X = j * ( squareSize / 120 );
					cislo.Y = i * ( squareSize / 120 );
					pom[ i * sideCount + j ] = new VertexMultitextured( _pozice, Vector3.Up, cislo, textureWeights[ j, i ] );
				}
			}
			return pom;
		}

		/// <summary>
		/// Emits two triangles per grid square: (q, q+1, q+side) and (q+side, q+1, q+side+1).
		/// Squares are numbered by l with i outer and h inner. Since q = h * side + i, consecutive
		/// numbers run along Z within one X column. Example with side 5: l = 1 is column 0, row 1.
		/// Any square listed in skippedCells gets no triangles, and the array shrinks by 6 for each
		/// listed id.
		/// </summary>
		public int[] BuildGroundIndices( int indexCount, int sideCount, int[] skippedCells ) {
			if ( skippedCells != null ) indexCount -= skippedCells.Length * 6;
			int[] j = new int[ indexCount ];
			int k = 0, l = 0;
			bool vloz = true;
			for ( int i = 0; i < sideCount - 1; i++ ) {
				for ( int h = 0; h < sideCount - 1; h++ ) {
					vloz = true;
					if ( skippedCells != null ) if ( skippedCells.Contains( l ) ) vloz = false;
					if ( vloz ) {
						int xq = h * sideCount + i;
						int xw = xq + 1;
						int xe = xq + sideCount;
						int xr = xe + 1;
						j[ k++ ] = xq;
						j[ k++ ] = xw;
						j[ k++ ] = xe;
						j[ k++ ] = xe;
						j[ k++ ] = xw;
						j[ k++ ] = xr;
					}
					l++;
				}
			}
			return j;
		}

		/// <summary>
		/// Bounds start with Y = 0, so each tile's box spans from min(0, lowest height) to max(0,
		/// highest height).
		/// </summary>
		void UpdateTileHeightBounds() {
			for ( ushort i = 0; i < tiles.Length; i++ ) {
				for ( int j = 0; j < tiles[ i ].Heights.GetLength( 0 ); j++ ) {
					for ( int k = 0; k < tiles[ i ].Heights.GetLength( 1 ); k++ ) {
						if ( tiles[ i ].Bounds.Min.Y > tiles[ i ].Heights[ k, j ] ) tiles[ i ].Bounds.Min.Y = tiles[ i ].Heights[ k, j ];
						if ( tiles[ i ].Bounds.Max.Y < tiles[ i ].Heights[ k, j ] ) tiles[ i ].Bounds.Max.Y = tiles[ i ].Heights[ k, j ];
					}
				}
			}
		}

		/// <summary>
		/// Draws tiles that have a mesh and are in the frustum, then the filler cells, then water
		/// in view. WaterVisible and WaterHeight are recomputed on each call.
		/// </summary>
		public void Draw( float time ) {
			if ( tiles != null ) {
				for ( uint x = 0; x < tiles.Length; x++ ) {
					TerrainTile pom = tiles[ x ];
					if ( pom.HasMesh ) {//není pozemek neviditelný?
						if ( context.Camera.JeKolizeFrustum( pom.Bounds, 0 ) ) {//funguje kolize frustum
							for ( ushort i = 0; i < tiles[ x ].TextureIndices.Length; i++ ) {
								// Parameter names are a base string plus the slot number. Slot i
								// gets the texture and scale of the tile's i-th texture id,
								// matching the weight channel given by GetTextureChannel.
								effect.Parameters[ Resources.StringTable.GetString433() + i ].SetValue( groundTextures[ tiles[ x ].TextureIndices[ i ] ] );
								effect.Parameters[ Resources.StringTable.GetString434() + i ].SetValue( textureScales[ tiles[ x ].TextureIndices[ i ] ] );
							}
							effect.Parameters[ Resources.StringTable.Text260() ].SetValue( Matrix.Identity );
							effect.Parameters[ Resources.StringTable.Text261() ].SetValue( context.Camera.MaticeView() * context.Camera.MaticeProjection() );
							effect.Parameters[ Resources.StringTable.Text262() ].SetValue( context.Light.smer );
							effect.Parameters[ Resources.StringTable.Text263() ].SetValue( context.Light.barvaV2 );
							effect.Parameters[ Resources.StringTable.Text264() ].SetValue( context.Light.difuseV2 );
							effect.Parameters[ Resources.StringTable.Text265() ].SetValue( context.Light.ambientV2 );
							effect.Parameters[ Resources.StringTable.Text346() ].SetValue( context.Camera.PoziceKamery() );
							effect.Parameters[ Resources.StringTable.GetString435() ].SetValue( context.Light.mlhaKonec );
							effect.Parameters[ Resources.StringTable.GetString436() ].SetValue( context.Light.mlhaBarva );
							effect.Parameters[ Resources.StringTable.GetString437() ].SetValue( context.Light.jeMlha );
							effect.Techniques[ 0 ].Passes[ 0 ].Apply();
							device.DrawUserIndexedPrimitives<VertexMultitextured>( PrimitiveType.TriangleList, tiles[ x ].Vertices, 0, tiles[ x ].Vertices.Length, tiles[ x ].Indices, 0, tiles[ x ].Indices.Length / 3 );
						}
					}
				}
			}
			DrawFillerTiles();
			if ( waterSurfaces != null ) {
				WaterVisible = false;
				for ( int i = 0; i < waterSurfaces.Length; i++ ) if ( context.Camera.JeKolizeFrustum( waterSurfaces[ i ].GetBounds() ) ) {
						// The water time value is ten times the time given to Draw.
						waterSurfaces[ i ].Render( time * 10, waterTexture, waterBump );
						WaterVisible = true;
						WaterHeight = waterSurfaces[ i ].GetParameter( 1 );
					}
			}
		}

		/// <summary>
		/// Draws the same tiles as Draw through DrawTileMesh with an identity world matrix, plus
		/// the filler cells, but no water.
		/// </summary>
		public void DrawEditorOverlay() {
			if ( tiles != null ) {
				for ( uint x = 0; x < tiles.Length; x++ ) {
					if ( tiles[ x ].HasMesh && context.Camera.JeKolizeFrustum( tiles[ x ].Bounds, 0 ) ) DrawTileMesh( tiles[ x ].Vertices, tiles[ x ].Indices, tiles[ x ].TextureIndices, Matrix.Identity );
				}
			}
			DrawFillerTiles();
		}

		/// <summary>
		/// Replaces waterTexture and waterReflection. Draw passes waterTexture and waterBump to the
		/// water surfaces.
		/// </summary>
		public void SetWaterTextures( Texture2D first, Texture2D second ) {
			waterTexture = first;
			waterReflection = second;
		}

		/// <summary>
		/// Covers the 7×7 block of cells around the camera's cell, from 3 below to 3 above on X and
		/// Z. Example: camera X = 10000 rounds to cell 3, so columns 0..6 are covered. A cell is
		/// drawn only if its box is in the frustum and no loaded tile has the same Cell.
		/// </summary>
		public void DrawFillerTiles() {
			bool jou;
			fillerCell.X = (short) Math.Round( context.Camera.PoziceKamery().X / 3936 ) - 3;
			fillerCell.Y = (short) Math.Round( context.Camera.PoziceKamery().Z / 3936 ) - 3;
			fillerBounds.Min.X = fillerCell.X * 3936 - 1968;
			fillerBounds.Min.Z = fillerCell.Y * 3936 - 1968;
			fillerBounds.Max.X = fillerBounds.Min.X + 3936;
			fillerBounds.Max.Z = fillerBounds.Min.Z + 3936;
			for ( ushort i = 0; i < 7; i++ ) {
				for ( ushort j = 0; j < 7; j++ ) {
					if ( context.Camera.JeKolizeFrustum( fillerBounds, 0 ) ) {
						jou = true;
						// When no tiles were loaded, tileCount is 0, so tiles is never read here.
						for ( ushort k = 0; k < tileCount; k++ ) {
							if ( tiles[ k ].Cell == fillerCell ) {
								jou = false;
								break;
							}
						}
						if ( jou ) {
							fillerPosition.X = fillerCell.X * 3936;
							fillerPosition.Z = fillerCell.Y * 3936;
							DrawTileMesh( fillerVertices, fillerIndices, new ushort[ 1 ], Matrix.CreateTranslation( fillerPosition ) );
						}
					}
					fillerBounds.Min.X += 3936;
					fillerBounds.Max.X += 3936;
					fillerCell.X++;
				}
				// After each row, X is moved back by 7 cells and Z moves forward one. Box and cell
				// advance together.
				fillerBounds.Min.X -= 7 * 3936;
				fillerBounds.Min.Z += 3936;
				fillerBounds.Max.X -= 7 * 3936;
				fillerBounds.Max.Z += 3936;
				fillerCell.X -= 7;
				fillerCell.Y++;
			}
		}

		/// <summary>
		/// Sets up the shared effect state, including textures bound by slot and the given world
		/// matrix, then draws indices.Length / 3 triangles straight from the arrays.
		/// </summary>
		public void DrawTileMesh( VertexMultitextured[] vertices, int[] indices, ushort[] textures, Matrix world ) {
			for ( ushort i = 0; i < textures.Length; i++ ) {
				effect.Parameters[ Resources.StringTable.GetString433() + i ].SetValue( groundTextures[ textures[ i ] ] );
				effect.Parameters[ Resources.StringTable.GetString434() + i ].SetValue( textureScales[ textures[ i ] ] );
			}
			effect.Parameters[ Resources.StringTable.Text260() ].SetValue( world );
			effect.Parameters[ Resources.StringTable.Text261() ].SetValue( context.Camera.MaticeView() * context.Camera.MaticeProjection() );
			effect.Parameters[ Resources.StringTable.Text262() ].SetValue( context.Light.smer );
			effect.Parameters[ Resources.StringTable.Text263() ].SetValue( context.Light.barvaV2 );
			effect.Parameters[ Resources.StringTable.Text264() ].SetValue( context.Light.difuseV2 );
			effect.Parameters[ Resources.StringTable.Text265() ].SetValue( context.Light.ambientV2 );
			effect.Parameters[ Resources.StringTable.Text346() ].SetValue( context.Camera.PoziceKamery() );
			effect.Parameters[ Resources.StringTable.GetString435() ].SetValue( context.Light.mlhaKonec );
			effect.Parameters[ Resources.StringTable.GetString436() ].SetValue( context.Light.mlhaBarva );
			effect.Parameters[ Resources.StringTable.GetString437() ].SetValue( context.Light.jeMlha );
			effect.Techniques[ 0 ].Passes[ 0 ].Apply();
			device.DrawUserIndexedPrimitives<VertexMultitextured>( PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3 );
		}

		/// <summary>
		/// Obstacles are checked first, unless turned off. A point inside an obstacle box returns
		/// the Y read for its lower corner. Otherwise the point is rounded to a cell and the height
		/// is bilinearly interpolated from that tile's grid. No matching cell gives 0.
		/// </summary>
		public float GetHeightAt( Vector3 position, bool checkObstacles = true ) {
			if ( tiles == null || HeightLookupDisabled ) return 0f;
			if ( checkObstacles ) {
				for ( ushort i = 0; i < obstacleCount; i++ ) if ( obstacles[ i ].Bounds.Contains( position ) == ContainmentType.Contains ) return obstacles[ i ].Bounds.Min.Y + 20f;
			}
			Vector2 asi = Vector2.Zero;//poloha ve svete/3936
			asi.X = (float) Math.Round( position.X / 3936, 0 );
			asi.Y = (float) Math.Round( position.Z / 3936, 0 );
			int pomX = 0, pomY = 0;
			for ( int i = 0; i < tileCount; i++ ) {
				if ( tiles[ i ].Cell == asi ) {
					// A single-square tile with four equal heights returns that height with no
					// interpolation.
					if ( tiles[ i ].CellSize == 100f ) {//všechny body terénu nastaveny na stejnou výšku?
						if ( tiles[ i ].Heights[ 0, 0 ] == tiles[ i ].Heights[ 0, 1 ] && tiles[ i ].Heights[ 0, 0 ] == tiles[ i ].Heights[ 1, 0 ] && tiles[ i ].Heights[ 1, 0 ] == tiles[ i ].Heights[ 1, 1 ] ) return tiles[ i ].Heights[ 0, 0 ];
					}
					Vector3 rozd = Vector3.Zero, st = Vector3.Zero;
					st.X = asi.X * 3936;
					st.Z = asi.Y * 3936;
					rozd = position - st;
					float velCtverce = tiles[ i ].CellSize * Simulation2.SimConstants.InchesPerMeter;
					// pomr and pomq are the fractional positions inside a grid square. The %
					// operator keeps the sign of rozd, so negative offsets are corrected below.
					float pomr = ( rozd.X % velCtverce ) / velCtverce, pomq = ( rozd.Z % velCtverce ) / velCtverce;// zjišťuji k 0-1 pro interpolaci vzhledem ke čtverci
					if ( tiles[ i ].CellSize < 100f ) {
						pomX = (int) Math.Floor( rozd.X / velCtverce );
						pomY = (int) Math.Floor( rozd.Z / velCtverce );
						// The point offset is measured from the tile centre, so adding 50 /
						// CellSize shifts it to a grid index. Example: CellSize 25 gives a shift
						// of 2. An offset of -0.3 squares floors to -1, giving index 1, and the
						// fraction -0.3 becomes 0.7.
						int pomSt = (int) Math.Round( 50f / tiles[ i ].CellSize, 0 );
						pomX += pomSt;
						pomY += pomSt;
						if ( pomr < 0 ) pomr = 1f + pomr;
						if ( pomq < 0 ) pomq = 1f + pomq;
					} else {
						pomX = pomY = 0;
						// With a single square the centre is at fraction 0.5, so an offset of
						// -0.25 of the square gives 0.25.
						pomr = .5f + pomr;
						pomq = .5f + pomq;
					}
					// Grids are square, so both axes use GetLength(1). Stepping back while adding
					// 1 to the fraction keeps pomX + 1 inside the grid and extrapolates past the
					// last square.
					while ( !( pomX + 1 < tiles[ i ].Heights.GetLength( 1 ) ) ) { pomX--; pomr++; }
					while ( !( pomY + 1 < tiles[ i ].Heights.GetLength( 1 ) ) ) { pomY--; pomq++; }
					float pomz = MathHelper.Lerp( tiles[ i ].Heights[ pomX, pomY ], tiles[ i ].Heights[ pomX + 1, pomY ], pomr );//interpolování v ose X
					float pomw = MathHelper.Lerp( tiles[ i ].Heights[ pomX, pomY + 1 ], tiles[ i ].Heights[ pomX + 1, pomY + 1 ], pomr );
					return MathHelper.Lerp( pomz, pomw, pomq );// interpolování v ose Y
				}
			}
			return 0f;
		}

		/// <summary>
		/// Takes the point given by MoveAlongHeading from position, rotation.Y and InchesPerMeter,
		/// and a second point at heading +90°. It reads the height at each plus 2 and passes it to
		/// ComputeSpeedCorrection with .003. The forward result becomes rotation.X and the negated
		/// side result becomes rotation.Z. Y is returned unchanged.
		/// </summary>
		public Vector3 GetSlope( Vector3 position, Vector3 rotation ) {
			Vector3 pom = GeometryUtil.MoveAlongHeading( position, rotation.Y, Simulation2.SimConstants.InchesPerMeter );
			pom.Y = GetHeightAt( pom ) + 2f;
			rotation.X = GeometryUtil.ComputeSpeedCorrection( position.Y, pom.Y, Simulation2.SimConstants.InchesPerMeter, .003f );
			pom = GeometryUtil.MoveAlongHeading( position, rotation.Y + 90f, Simulation2.SimConstants.InchesPerMeter );
			pom.Y = GetHeightAt( pom ) + 2f;
			rotation.Z = -1f * GeometryUtil.ComputeSpeedCorrection( position.Y, pom.Y, Simulation2.SimConstants.InchesPerMeter, .003f );
			return rotation;
		}

		/// <summary>
		/// Heights are indexed [x, z]. Vertices and Indices stay null when HasMesh is false. The
		/// order of TextureIndices fixes which effect slot and weight channel each texture uses.
		/// </summary>
		class TerrainTile {
			public VertexMultitextured[] Vertices;
			public int[] Indices;
			public Vector2 Cell;
			public float CellSize;
			public float[,] Heights;
			public BoundingBox Bounds;
			public ushort[] TextureIndices;
			public bool HasMesh;
		}

		/// <summary>
		/// Bounds Y was widened by 20 on both sides when parsed.
		/// </summary>
		class Obstacle {
			public BoundingBox Bounds;
		}

		/// <summary>
		/// TextureIds holds the square numbers from a tile line's sixth field. LoadMap passes them
		/// to BuildGroundIndices as squares to leave out.
		/// </summary>
		class TileTextureEntry {
			public Vector2 Cell;
			public int[] TextureIds;
		}
	}
}
