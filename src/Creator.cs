/*
 * Builds a level scene from the static LevelData. Start copies character, boss and gameplay
 * settings and places a staggered grid of MeshPoint boxes sized from the camera. It then links
 * each box to its up to six neighbours and decodes the level's integer map into balls, blocks and
 * cards on those boxes. The squares list is the shared grid: GetSquare and GetRow find a box at
 * row*columns + column - row/2, with rows alternately 11 and 10 wide. CreateMesh,
 * ConnectNearMeshes and LoadMap must run in that order, because each reads what the one before
 * built, and Rounded mode widens columns by six between them. Play starts one second later through
 * StartPlaying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Creator: MonoBehaviour{
/// <summary>
/// Set only when Start runs, so other scripts can reach the creator through it only after that.
/// </summary>
public static Creator Instance;
public Sprite[] ball_sprites;
public Sprite[] bomb_sprites;
public Sprite[] block_sprites;
public Sprite[] card_sprites;
public GameObject box_prefab,block_prefab,card_prefab,card_big_prefab,card_bigUpside_prefab, ball_prefab,ball_bomb_prefab,ball_chameleon_prefab, ball_freeze_prefab, ball_electric_prefab, ball_plus_3_prefab, ball_firework_prefab, ball_center_prefab, ball_teleport_prefab, ball_spike_prefab, ball_rose_prefab, ball_shooting_prefab, explosion_prefab, freezeExplosion_prefab, colorChangePrefab, cloud_prefab, chain_prefab, freeze_prefab;
public GameObject Meshes, NewBalls, Balls, Boxes, Other, Explosions, Tutorials;
public GameObject topBar,bottomBar;
public SpriteRenderer Shadow;
public Mover Mover;
public GameObject Mushrooms, Cups;
public GameObject[] roundBorders;
/// <summary>
/// Both values are reset in Start. Rows drops to 21 in Rounded mode, and columns grows by 6 in
/// ConnectNearMeshes in Rounded mode; all index math reads the current values.
/// </summary>
public int columns = 11;
public int rows = 70;
/// <summary>
/// Grid origin; Start overwrites both, so the 5f initializer on creatingPointY does not survive.
/// </summary>
private float creatingPointX, creatingPointY = 5f; 
/// <summary>
/// Half the 0.65 box width, used both as the odd-row stagger and as the inset of column 0 from the
/// left edge.
/// </summary>
private float offsetStep = 0.325f; 
/// <summary>
/// Holds a layer index from LayerMask.NameToLayer, not a bit mask; CreateBall assigns it to
/// gameObject.layer.
/// </summary>
private int newBallLayerMask;

/// <summary>
/// Map last passed to LoadMap, read as 11 values per map row.
/// </summary>
private  int[] map;
/// <summary>
/// Every grid box in row-major order; odd rows hold one box fewer, and in Rounded mode each row is
/// prefixed by six extra boxes.
/// </summary>
public List<MeshPoint> squares = new List<MeshPoint>();

private void Start()
{
    Instance = this;
    columns = 11;
    rows = 70;
    ColorBallScript.GenerateRandomColors();
	Character.Instance.SetType(LevelData.characterType);
	Boss.Instance.SetType(LevelData.bossType);
	Boss.Instance.damageType = LevelData.bossDamageType;
	Boss.Instance.attackType = LevelData.bossAttackType;
	Boss.Instance.attackNumberOfItems = LevelData.bossAttackNumberOfItems;
	IndicatorBoss.Instance.maxLevel = LevelData.bossAttackFrequency;
    GamePlay.Instance.catapultColorsQueue = LevelData.catapultColorsQueue;
    GamePlay.Instance.LimitAmount = LevelData.limitAmount;
    // Both limits take the same LevelData value.
    GamePlay.Instance.LimitAmountCatapult = LevelData.limitAmount;


    Camera mainCamera = Camera.main;

    // Visible world height is twice the orthographic size; width follows from the aspect ratio.
    float height = 2f * mainCamera.orthographicSize;
    float width = height * mainCamera.aspect;


    float size = columns;
    // Compares one column's share of the visible width with 0.67, e.g. orthographicSize 5 and
    // aspect 0.5625 give width 5.625, 0.511 per column, newScale about 0.763.
    float newScale = (width / size) / 0.67f;

    float scale = 0.65f; 
    // With box width 0.65 and 11 columns the grid spans 7.15, so the origin sits at -3.575 to
    // centre it; the row origin works out to -0.375.
    creatingPointX = -(scale * size) / 2;


    creatingPointY = (-scale / 2) - 0.05f;
    // Scales the prefab itself, so every box instantiated afterwards is 0.65 wide and 0.58 tall,
    // which is also the row spacing.
    box_prefab.transform.localScale = new Vector3(scale, 0.58f, 1f);

    newBallLayerMask = LayerMask.NameToLayer("NewBall");


    Mushrooms.SetActive(LevelData.pot == PotType.Mushrooms);
    Cups.SetActive(LevelData.pot == PotType.Cups);

    if (LevelData.mode == ModeGame.Adventure || LevelData.mode == ModeGame.Cards)
    {

        Meshes.transform.position = Vector3.up * 8.8f;
        // A newScale below 1 raises the mesh; with newScale 0.763 it ends at 8.8 + 0.237 = 9.037.
        Meshes.transform.position -= Vector3.up * (newScale - 1f) * 1f;

        // The start height is handed to Mover as meshMaxPosY.
        Mover.meshMaxPosY = Meshes.transform.position.y;
    }
    else if (LevelData.mode == ModeGame.Rounded)
    {
        // Must be set before CreateMesh and LoadMap read rows.
        rows = 21;
        Meshes.transform.position = Vector3.up * 8.8f;
        Meshes.transform.position -= Vector3.up * (newScale - 1f) * 1f;
        // The top border is detached before the mesh moves, so it stays put instead of following
        // Meshes.
        GameObject.Find(Strings.TopBorder).transform.parent = null;
        // Replaces the position set just above with one scaled by camera size; Vector3.left *
        // -3.05 moves it 3.05 to the right.
        Meshes.transform.localPosition = Vector3.up * mainCamera.orthographicSize * 1.395f;
        Meshes.transform.localPosition += Vector3.left * -3.05f;

        if (LevelData.roundPosition == RoundPosition.Left)
        {
            Meshes.transform.localPosition += new Vector3(0.1f, -0.3f);
        }
        else if (LevelData.roundPosition == RoundPosition.Right)
        {
            Meshes.transform.localPosition += new Vector3(-0.1f, -0.3f);
        }
        // Explosions become children of Meshes so they follow any movement applied to it.
        Explosions.transform.parent = Meshes.transform;
        Meshes.AddComponent<LockLevelRounded>();

        Mover.meshMaxPosY = 100f;
        foreach (var item in roundBorders)
        {
            item.AddComponent<RoundLevelBorder>();
        }
    }
    // Boxes must exist before neighbours are linked, and LoadMap reads both the boxes and their
    // neighbour lists.
    CreateMesh();
    ConnectNearMeshes();
    // Reset before LoadMap, which increments both counters for the Adventure star row.
    GamePlay.Instance.TargetCounter = 0;
    GamePlay.Instance.preTargetCounter = 0;
    LoadMap(LevelData.map);
    GamePlay.Instance.Target_Icon.GetTarget();
    GamePlay.Instance.TargetCounterChanged();
    ProgressBarScript.Instance.PrepareStars();
    GamePlay.Instance.Score = 0;



    // Takes the first MeshObject under Balls; the map must have placed at least one object or ball
    // is null here.
    MeshObject ball = Creator.Instance.Balls.GetComponentInChildren<MeshObject>();
    ball.Bounce(Vector2.zero);
    // The falling check runs as a coroutine hosted by that ball's box.
    ball.mesh.StartCoroutine(MeshPoint.CheckIfObjectsShouldStartFalling());
    Mover.Instance.StartCoroutine(Mover.Instance.RemoveMeshObjectCoroutine());

    System.GC.Collect();

    // Invoke finds StartPlaying by its name string, so renaming the method means changing this
    // string as well.
    Invoke("StartPlaying", 1f);
}

/// <summary>
/// Runs one second after Start: it lets the catapult replace ball colours if needed, then either
/// enters the tutorial state in Rounded mode or asks Mover to check whether the mesh should move.
/// </summary>
private void StartPlaying()
{
    Catapult.Instance.CheckBallsColorForReplace();
    if (LevelData.mode == ModeGame.Rounded)
    {
        GamePlay.Instance.GameStatus = GameStatus.PreTutorial;
    }
    else
    {
        Mover.Instance.CheckForMoving(true);
    }
}

//Creates initial mesh of empty boxes
public void CreateMesh()
{
    // Boxes are parented to the scene object named "-Box", found by name rather than through the
    // Boxes field.
    GameObject boxes = GameObject.Find("-Box");
    float offset = 0f; //Each second row is moved half size horizontally 
    int columnsChanged = columns;
    Vector3 vec;
    //Create mesh from Empty Boxes
    for (int row = 0; row < rows; ++row)
    {
        if (row % 2 == 0)//Each second row is moved half size horizontally 
        {
            offset = 0; //Shift on this row
            columnsChanged = columns;
        }
        else
        {
            offset = offsetStep;//Reset shift on this row
            columnsChanged = columns - 1;//Each second row is 1 boxes smaller
        }
        for (int column = 0; column < columnsChanged; ++column)
        {
            if(LevelData.mode == ModeGame.Rounded && row*columns+column > 240)
            {
                continue;
            }

            vec = transform.position;
            GameObject go = Instantiate(box_prefab, vec, transform.rotation);
            //Position of new box
            Vector3 position = new Vector3(creatingPointX + offsetStep + column * go.transform.localScale.x + offset, creatingPointY - row*go.transform.localScale.y, (row * columns + column)*0.01f);
            go.transform.parent = boxes.transform;
            go.transform.localPosition = position;
            MeshPoint sqScript = go.GetComponent<MeshPoint>();
            sqScript.row = row;
            sqScript.column = column;
            // Adding in loop order keeps squares row-major, which GetSquare's index formula relies
            // on.
            squares.Add(sqScript);
        }
    }
    // Create mesh for rounded null level
    if (LevelData.mode == ModeGame.Rounded)
    {
        // Rows are handled bottom-up so each insertion point, computed for the 11-wide layout,
        // stays valid: inserting into a later row never shifts where an earlier row starts.
        for (int row = rows - 1; row >= 0; row--)
        {
			if (row % 2 == 0)//Each second row is moved half size horizontally 
			{
				offset = 0; //Shift on this row
			}
			else
			{
				offset = offsetStep;//Reset shift on this row
			}
            // Six extra columns, numbered -1 to -6, extend each row to the left.
            for (int Column = -1; Column >= -6; Column--)
            {
                vec = transform.position;
                GameObject go = Instantiate(box_prefab, vec, transform.rotation);
                //Position of new box
                Vector3 position = new Vector3(creatingPointX + offsetStep + Column * go.transform.localScale.x + offset, creatingPointY - row * go.transform.localScale.y, (row * columns + Column)*0.01f);
                go.transform.parent = boxes.transform;
                go.transform.localPosition = position;
                MeshPoint sqScript = go.GetComponent<MeshPoint>();
                sqScript.row = row;
                sqScript.column = Column;
                // Start of this row in the 11-wide list, e.g. row 3 gives 33 - 1 = 32. All six
                // boxes are inserted at that index, so they end up ordered -6 to -1 ahead of
                // column 0, matching the 17-wide indexing once ConnectNearMeshes widens columns.
                int threshold = (row*columns) - (row / 2);                
                squares.Insert(threshold, sqScript);
            }
        }
    }
}

/// <summary>
/// Gives every box its up to six neighbours in the staggered grid. In Rounded mode each call adds 6
/// to columns, making rows 17 or 16 wide so that GetSquare reaches the boxes CreateMesh inserted.
/// </summary>
private void ConnectNearMeshes()
{
	if (LevelData.mode == ModeGame.Rounded)
	{
		columns+=6;
	}
	int columnDiff = 0;
	int columnsChanged = columns;
	for (int row = 0; row < rows; ++row)
	{
		if (row % 2 == 0)//Each second row is moved half size horizontally 
		{
			// Even rows sit half a box left of the odd rows around them, so their diagonal
			// neighbours are one column lower: row 2 column 4 links to (1,3), (1,4), (3,3) and
			// (3,4), while odd row 1 column 3 links to (0,3), (0,4), (2,3) and (2,4).
			columnDiff = -1; //Shift on this row
			columnsChanged = columns;
		}
		else//Reset shift on this row
		{
			columnDiff = 0;
			columnsChanged = columns - 1;//Each second row is 1 boxes smaller
		}
		for (int column = 0; column < columnsChanged; ++column)
		{
			MeshPoint square = GetSquare(row, column);
			// A missing box ends the scan of this row. Neighbours outside the grid come back null
			// from GetSquare and are simply left out.
			if (square == null)
				break;
			MeshPoint upperLeft = GetSquare(row - 1, column + columnDiff);
			MeshPoint upperRight = GetSquare(row - 1, column + 1 + columnDiff);
			MeshPoint left = GetSquare(row, column - 1);
			MeshPoint right = GetSquare(row, column + 1);
			MeshPoint lowerLeft = GetSquare(row + 1, column + columnDiff);
			MeshPoint lowerRight = GetSquare(row + 1, column + 1 + columnDiff);
			if (upperLeft != null)
				square.nearbyMeshes.Add(upperLeft);
			if (upperRight != null)
				square.nearbyMeshes.Add(upperRight);
			if (left != null)
				square.nearbyMeshes.Add(left);
			if (right != null)
				square.nearbyMeshes.Add(right);
			if (lowerLeft != null)
				square.nearbyMeshes.Add(lowerLeft);
			if (lowerRight != null)
				square.nearbyMeshes.Add(lowerRight);
		}
	}
}

//Load current Map
public void LoadMap(int[] pMap)
{
    // Cell (i, j) reads map[i*11 + j], with 11 values per row even for 10-wide odd rows; in
    // Rounded mode columns is 17 here, so 17 - 6 keeps the stride at 11.
    map = pMap;
    int row = 0;
    
    // Starting target counts per mode; createCard adds one for each card it makes.
    if (LevelData.mode == ModeGame.Adventure)
        GamePlay.Instance.TotalTargets = 6;
    else if (LevelData.mode == ModeGame.Rounded)
        GamePlay.Instance.TotalTargets = 1;
    else if (LevelData.mode == ModeGame.Cards)
        GamePlay.Instance.TotalTargets = 0;

	int positionOffset = 0;
    // In Rounded mode the map is placed 6 rows down and 3 columns right, leaving three of the 17
    // columns free on each side.
    if (LevelData.mode == ModeGame.Rounded)
        positionOffset = 6;
    
    int columnsChanged = 11;

    // Bounds are the smallest and largest declared values, since Enum.GetValues returns them
    // sorted by value; the decoded type is tested against each range in turn.
    int BallTypeStart = (int)Enum.GetValues(typeof(BallType)).Cast<BallType>().First();
    int BallTypeEnd   = (int)Enum.GetValues(typeof(BallType)).Cast<BallType>().Last();
    int BlockTypeStart   = (int)Enum.GetValues(typeof(BlockType)).Cast<BlockType>().First();
    int BlockTypeEnd     = (int)Enum.GetValues(typeof(BlockType)).Cast<BlockType>().Last();
    int CardTypeStart = (int)Enum.GetValues(typeof(CardType)).Cast<CardType>().First();
    int CardTypeEnd = (int)Enum.GetValues(typeof(CardType)).Cast<CardType>().Last();

    for (int i = 0; i < rows; i++)
    {
        if(i%2==0)
            columnsChanged = 11;
        else
            columnsChanged = 10;

        for (int j = 0; j < columnsChanged; j++)
        {
            int value = map[i * (columns - positionOffset) + j];
            if (value > 0)
            {
                row = i ;
                if (LevelData.mode == ModeGame.Rounded)
                    row = i + 6;

                int digits = value;
                int currentDigits = 0;
                bool bumpersOn = false;
                bool cloudOn = false;
                bool chainsOn = false;
                // The thousands place turns on chains and the hundreds place turns on clouds, and
                // the rest is the object type, e.g. 1105 sets both flags and leaves type 5.
                if (((digits - currentDigits) / 1000) != 0)
                {
                    currentDigits += 1000;
                    chainsOn = true;
                }
                if (((digits - currentDigits) / 100) != 0)
                {
                    currentDigits += 100;
                    bumpersOn = true;
                }

                // Uses the shifted row and column, so in Rounded mode the object lands 6 rows down
                // and 3 columns right.
                MeshPoint square = GetSquare(row, (j + (positionOffset / 2)));
                if ((digits - currentDigits) >= BallTypeStart && (digits - currentDigits) <= BallTypeEnd)
                {
                    // The centre ball becomes the target and the anchor for LockLevelRounded, and
                    // ignores the cloud and chain flags.
                    if ((digits - currentDigits) == (int)BallType.centerball)
                    {
                        // CreateBall gets the map row i, so its Adventure row-0 target rule refers
                        // to the map's top row.
                        GameObject obj = CreateBall(square.transform.position, (BallType)(digits - currentDigits), false, i);
						var ball = obj.GetComponent<Ball>();
						ball.isTarget = true;
						LockLevelRounded.anchor = ball;
                        square.AddObject(ball);
                    }
                    else
                    {
                        GameObject obj = CreateBall(square.transform.position, (BallType)(digits - currentDigits), false, i);
						square.AddObject(obj.GetComponent<Ball>());
                        if (bumpersOn)
                        {
                            obj.GetComponent<Ball>().AddCloud();
                        }
                        if (chainsOn)
                        {
                            obj.GetComponent<Ball>().AddChain();
                        }
                    }
                }
                if ((digits - currentDigits) >= BlockTypeStart && (digits - currentDigits) <= BlockTypeEnd)
                {
                    GameObject obj = createBlock(square.transform.position, (BlockType)(digits - currentDigits), i);
					square.AddObject(obj.GetComponent<Block>());
                }
                if ((digits - currentDigits) >= CardTypeStart && (digits - currentDigits) <= CardTypeEnd)
                {
                    CardType type = (CardType)(digits - currentDigits);
                    // From card_big_BR upward the card covers this box, its right neighbour and
                    // the box below between them; from card_big_ULU up to card_big_BR it covers
                    // this box and the two boxes below.
                    if (type >= CardType.card_big_BR)
                    {
                        // If the map repeats the big card's value on its other boxes, those boxes
                        // already hold the card and are skipped, so only one card is created.
                        if (square.meshObject == null)
                        {
                            GameObject cBig = createCard(square.transform.position, (CardType)(digits - currentDigits));
                            
                            int offset = 0;
                            // Odd rows sit half a box to the right, so the box below-right is one
                            // column further on: even row 2 column 4 uses (3,4), while odd row 3
                            // column 4 uses (4,5).
                            if (row % 2 != 0)
                                offset = 1;
                            MeshPoint _1 = GetSquare(row, (j + positionOffset / 2 + 1)).GetComponent<MeshPoint>();
                            MeshPoint _2 = GetSquare(row + 1, (j + positionOffset / 2 + offset)).GetComponent<MeshPoint>();

                            // All three boxes hold the same Card_Big, which also keeps them in its
                            // Meshes list.
                            _1.AddObject(cBig.GetComponent<Card_Big>());
                            _2.AddObject(cBig.GetComponent<Card_Big>());
                            square.AddObject(cBig.GetComponent<Card_Big>());

                            List<MeshPoint> _outList = new List<MeshPoint>();
                            _outList.Add(square);
                            _outList.Add(_1);
                            _outList.Add(_2);
                            cBig.GetComponent<Card_Big>().Meshes = _outList;

                            // The neighbour lists of all three boxes are joined, so a box that
                            // borders two of them appears more than once.
                            List<MeshPoint> _nearbyList = new List<MeshPoint>();
                            foreach (MeshPoint item in square.nearbyMeshes)
                            {
                                if (item.meshObject == null)
                                {
                                    _nearbyList.Add(item);
                                }
                                else if(item.meshObject != cBig)
                                {
                                    _nearbyList.Add(item);
                                }
                            }
                            foreach (MeshPoint item in _1.nearbyMeshes)
                            {
                                if (item.meshObject == null)
                                {
                                    _nearbyList.Add(item);
                                }
                                else if (item.meshObject != cBig)
                                {
                                    _nearbyList.Add(item);
                                }
                            }
                            foreach (MeshPoint item in _2.nearbyMeshes)
                            {
                                if (item.meshObject == null)
                                {
                                    _nearbyList.Add(item);
                                }
                                else if (item.meshObject != cBig)
                                {
                                    _nearbyList.Add(item);
                                }
                            }
                            cBig.GetComponent<Card_Big>().NearbyMeshes = _nearbyList;
                        }
                    }
                    else if (type >= CardType.card_big_ULU)
                    {
                        if (square.meshObject == null)
                        {
                            GameObject cBig = createCard(square.transform.position, (CardType)(digits - currentDigits));

                            int offset = 0;
                            if (row % 2 != 0)
                                offset = 1;
                            // _1 is the box below-left and _2 the box below-right, e.g. even row 2
                            // column 4 gives (3,3) and (3,4).
                            MeshPoint _1 = GetSquare(row + 1, (j + positionOffset / 2 - 1 + offset)).GetComponent<MeshPoint>();
                            MeshPoint _2 = GetSquare(row + 1, (j + positionOffset / 2 + offset)).GetComponent<MeshPoint>();

                            _1.AddObject(cBig.GetComponent<Card_Big>());
                            _2.AddObject(cBig.GetComponent<Card_Big>());
                            square.AddObject(cBig.GetComponent<Card_Big>());

                            List<MeshPoint> _outList = new List<MeshPoint>();
                            _outList.Add(square);
                            _outList.Add(_1);
                            _outList.Add(_2);
                            cBig.GetComponent<Card_Big>().Meshes = _outList;

                            List<MeshPoint> _nearbyList = new List<MeshPoint>();
                            foreach (MeshPoint item in square.nearbyMeshes)
                            {
                                if (item.meshObject == null)
                                {
                                    _nearbyList.Add(item);
                                }
                                else if (item.meshObject != cBig)
                                {
                                    _nearbyList.Add(item);
                                }
                            }
                            foreach (MeshPoint item in _1.nearbyMeshes)
                            {
                                if (item.meshObject == null)
                                {
                                    _nearbyList.Add(item);
                                }
                                else if (item.meshObject != cBig)
                                {
                                    _nearbyList.Add(item);
                                }
                            }
                            foreach (MeshPoint item in _2.nearbyMeshes)
                            {
                                if (item.meshObject == null)
                                {
                                    _nearbyList.Add(item);
                                }
                                else if (item.meshObject != cBig)
                                {
                                    _nearbyList.Add(item);
                                }
                            }
                            cBig.GetComponent<Card_Big>().NearbyMeshes = _nearbyList;
                        }
                    }
                    else {
                        // Ordinary cards take clouds and chains just like balls.
                        GameObject obj = createCard(square.transform.position, (CardType)(digits - currentDigits));
                        square.AddObject(obj.GetComponent<Card>());
                        if (bumpersOn)
                        {
                            obj.GetComponent<Card>().AddCloud();
                        }
                        if (chainsOn)
                        {
                            obj.GetComponent<Card>().AddChain();
                        }
                    }
                }
            }
            // In Adventure mode every box of the top map row gets a TargetStar whatever its value,
            // so both counters reach 11.
            if(LevelData.mode == ModeGame.Adventure && i == 0)
            {
                GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/TargetStar"), GetSquare(i, j).transform.position, Quaternion.identity);
                obj.transform.parent = Meshes.transform;
                obj.transform.Rotate(0f, 0f, UnityEngine.Random.Range(0f, 360f));
                GamePlay.Instance.TargetCounter++;
                GamePlay.Instance.preTargetCounter++;
            }
        }
    }
}
#region MESH LOGIC
public List<MeshPoint> GetRow(int row)
{
    // Earlier rows alternate 11 and 10 boxes, so row 3 starts at 33 - 1 = 32 and holds 10.
    // GetRange returns a new list, not a view.
    int start = (row * columns) - (row / 2);
    return squares.GetRange(start, columns - (row % 2));
}

public List<MeshPoint> GetFirstRow()
{
    return GetRow(0);
}

public MeshPoint GetSquare(int row, int col)
{
    // Returns null for any position outside the grid, including the missing last column of odd
    // rows, e.g. (1,10) with 11 columns.
    if (row < 0 || col < 0 || row > rows - 1 || col > columns-1-(row%2))
        return null;

    // Same layout as GetRow: row 2 column 4 is 22 + 4 - 1 = 25.
    int index = row * columns + col - (row / 2);
    if (index >= 0 && index < squares.Count)
    {
        return squares[index];
    }
    return null;
}
#endregion
#region OBJECT CREATING

/////////////////////////////////////CREATING OBJECTS ON MESH
public GameObject CreateBall(Vector3 vec, BallType color = BallType.random, bool newball = false, int row = 1)
{
    // Picks a prefab by BallType: every value up to random is an ordinary coloured ball,
    // bomb_large through bomb_small share the bomb prefab with a depth, and each other type has
    // its own prefab.
    GameObject go = null;
    if(color <= BallType.random)
    {
        go = Instantiate(ball_prefab, Vector3.zero, transform.rotation);
        go.GetComponent<ColorBallScript>().SetColor(color, newball);
    }
    else if(color >= BallType.bomb_large && color <= BallType.bomb_small)
    {
        go = Instantiate(ball_bomb_prefab, Vector3.zero, transform.rotation);
        go.GetComponent<Ball_Bomb>().SetDepth(color);
    }
    else if (color == BallType.chameleon)
    {
        go = Instantiate(ball_chameleon_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.freeze)
    {
        go = Instantiate(ball_freeze_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.electric)
    {
        // Electric balls are told the row they were created for.
        go = Instantiate(ball_electric_prefab, Vector3.zero, transform.rotation);
        (go.GetComponent<Ball_Electric>()).row = row;
    }
    else if (color == BallType.plus_3)
    {
        go = Instantiate(ball_plus_3_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.firework)
    {
        go = Instantiate(ball_firework_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.centerball)
    {
        go = Instantiate(ball_center_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.teleport)
    {
        go = Instantiate(ball_teleport_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.spike)
    {
        go = Instantiate(ball_spike_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.rose)
    {
        go = Instantiate(ball_rose_prefab, Vector3.zero, transform.rotation);
    }
    else if (color == BallType.shooting)
    {
        go = Instantiate(ball_shooting_prefab, Vector3.zero, transform.rotation);
    }

    // The ball is moved only after instantiation, and z is set to 0 even though grid boxes carry a
    // depth.
    iTween.Init(go);
    go.transform.position = new Vector3(vec.x, vec.y, 0);
    go.transform.parent = Balls.transform;
    go.transform.localScale = Vector3.one;

    // Balls for shooting go on the NewBall layer under NewBalls, with a physics body that has no
    // gravity, continuous collision and frozen rotation, a disabled collider and no particle
    // emission.
    if (newball)
    {
        Ball ball = go.GetComponent<Ball>();
        go.gameObject.layer = newBallLayerMask;
        go.transform.parent = NewBalls.transform;
        ball.rigibody = go.AddComponent<Rigidbody2D>();
        ball.rigibody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        ball.rigibody.interpolation = RigidbodyInterpolation2D.Interpolate;
        ball.rigibody.gravityScale = 0f;
        go.GetComponent<Ball>().rigibody.freezeRotation = true;
        ball.circleCollider.enabled = false;
        ball.circleCollider.isTrigger = false;
        var em = ball.particles.emission;
        em.enabled = false;
        // The pop-in animation is skipped once the game is won.
        if(GamePlay.Instance.GameStatus != GameStatus.Win)
        go.GetComponent<Animation>().Play();
    }
    else if (color != BallType.centerball)
    {
        // Grid balls other than the centre ball lose their particle system. In Adventure mode
        // those in row 0 become targets, and the default row of 1 marks none.
        Destroy(go.GetComponent<ParticleSystem>());
        go.GetComponent<Ball>().potCollide = true;
        if(LevelData.mode == ModeGame.Adventure && row == 0)
        {
            go.GetComponent<Ball>().isTarget = true;
        }
    }


    return go.gameObject;
}

/// <summary>
/// Blocks are always grid objects under Balls. Broken, normal and steel get hitCount 1, 2 and -1,
/// each with a sprite from block_sprites, which needs at least five entries.
/// </summary>
public GameObject createBlock(Vector3 vec, BlockType type = BlockType.broken, int row = 1)
{
    GameObject go = null;

    go = Instantiate(block_prefab, Vector3.zero, transform.rotation);

    go.transform.position = new Vector3(vec.x, vec.y, 0);
    go.transform.parent = Balls.transform;
    go.transform.localScale = Vector3.one;
    Block block = go.GetComponent<Block>();
    block.type = type;

    if (LevelData.mode == ModeGame.Adventure && row == 0)
    {
        block.isTarget = true;
    }

    if (type == BlockType.broken)
    {
        block.hitCount = 1;
        // Random.Range with ints excludes the upper bound, so broken blocks use sprite 0, 1 or 2.
        block.brokenCup = UnityEngine.Random.Range(0, 3);
        block.spriteRenderer.sprite = block_sprites[block.brokenCup];
    }
    else if (type == BlockType.normal)
    {
        block.hitCount = 2;
        block.spriteRenderer.sprite = block_sprites[3];
    }
    else if (type == BlockType.steel)
    {
        block.hitCount = -1;
        block.spriteRenderer.sprite = block_sprites[4];
    }

    return go.gameObject;
}

/// <summary>
/// Each call adds one to TotalTargets, so a big card counts once although it covers three boxes.
/// </summary>
public GameObject createCard(Vector3 vec, CardType type = CardType.card_2)
{
    GamePlay.Instance.TotalTargets++;
    GameObject go = null;
    GameObject tmp = null;
    // The prefab follows enum order: values below card_big_ULU are small cards, values up to
    // card_big_BR are big cards, and the rest are upside-down big cards.
    if(type < CardType.card_big_ULU)
    {
        tmp = card_prefab;
    } else if(type < CardType.card_big_BR)
    {
        tmp = card_big_prefab;
    }
    else
    {
        tmp = card_bigUpside_prefab;
    }
    go = Instantiate(tmp, Vector3.zero, transform.rotation);
    iTween.Init(go);

    go.transform.position = new Vector3(vec.x, vec.y, 0);
    go.transform.parent = Balls.transform;
    go.transform.localScale = Vector3.one;

    // Sprite index counts from card_2, so card_2 uses card_sprites[0], and card_sprites needs an
    // entry for every type from card_2 on.
    int position = (int)type - (int)CardType.card_2;
    go.GetComponent<Card>().target.GetComponent<SpriteRenderer>().sprite = card_sprites[position];
    return go.gameObject;
}
#endregion
}
