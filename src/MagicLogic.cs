/*
 * Runs one push-block puzzle stage: a state machine in Update and FixedUpdate moves from a start
 * animation through play to a clear sequence, and halts whenever SRF.singleton.enabled is true.
 * During play, mouse drags and keys both go through MovePlayer, which checks the target tile, a
 * unit standing there and any block, then either steps the player or pushes a block. A pushed
 * block slides tile after tile until it is stopped or sinks. Every object's position is
 * snapshotted after each move into per-object lists that share one counter, and Undo rolls them
 * all back together. The remaining methods animate buttons, the confirm window and scene changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MagicLogic : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static MagicLogic singleton = null;

    /// <summary>
    /// Found by tag in StageStart, so it stays null until the Init state has run once.
    /// </summary>
    Unit3D playerUnit = null;
    Vector3 currentMousePos = default;

    /// <summary>
    /// True from mouse-down to mouse-up; while set, OnFlic is polled every frame.
    /// </summary>
    bool isDrag = false;

    [SerializeField] Image braindImage = default;

    [SerializeField] Button hintButton = default;
    [SerializeField] Button retryButton = default;
    [SerializeField] Button undoButton = default;
    [SerializeField] Button returnButton = default;
    [SerializeField] Button nextButton = default;

    [SerializeField] GameObject confirmWindow = default;
    [SerializeField] Text retryConfirmText = default;
    [SerializeField] Text returnConfirnText = default;

    [SerializeField] Image getReadyImage = default;
    [SerializeField] Image stageStartImage = default;
    [SerializeField] Image stageClearImage = default;

    [SerializeField] ParticleSystem stageStartParticle = default;
    [SerializeField] ParticleSystem stageClearParticle = default;

    /// <summary>
    /// Filled once in StageStart, with the player first and then each object tagged Block. Every
    /// entry's posList holds undoCnt + 1 positions, and index 0 is the stage start.
    /// </summary>
    List<UndoData> undoList = new List<UndoData>();
    /// <summary>
    /// Number of snapshots that can be undone. All undo lists grow and shrink together, so one
    /// counter indexes every list.
    /// </summary>
    int undoCnt;

    enum gState
    {
        Init,
        Main,
        Finish
    }

    /// <summary>
    /// Init runs StageStart. Main takes input and checks the goal. Finish ignores input.
    /// </summary>
    gState Mode = gState.Init;
    bool isStartEffect = false;

    /// <summary>
    /// Set for the whole of a block slide. MovePlayer and undo refuse to act while it is set, so
    /// snapshots cannot interleave with a slide.
    /// </summary>
    bool isBlockMoving = false;

    public MagicLogic GetInstance()
    {
        return singleton;
    }

    /// <summary>
    /// Snapshots the current transform position of every tracked object. It is called only after a
    /// block slide has finished, so the block's final tile is recorded.
    /// </summary>
    void AddUndoList()
    {
        undoCnt++;

        foreach (UndoData undo in undoList)
        {
            undo.posList.Add(undo.obj.transform.position);
        }
    }

    /// <summary>
    /// Records pos for the player instead of its transform, because the player is still animating
    /// toward pos when this is called. Every other object is recorded where it stands.
    /// </summary>
    void AddUndoListOnlyPlayer(Vector3 pos)
    {
        undoCnt++;

        foreach (UndoData undo in undoList)
        {
            if (undo.obj.tag == "Player")
            {
                undo.posList.Add(pos);
            }
            else
            {
                undo.posList.Add(undo.obj.transform.position);
            }
        }
    }

    /// <summary>
    /// Because posList.Count equals undoCnt + 1, index undoCnt after the decrement is the state
    /// before the last move. Example: counter 1 with lists [start, after] restores start and
    /// removes after.
    /// </summary>
    void Undo()
    {
        if (undoCnt < 1)
        {
            return;
        }

        undoCnt--;

        foreach (UndoData undo in undoList)
        {
            undo.obj.transform.position = undo.posList[undoCnt];

            undo.posList.RemoveAt(undo.posList.Count - 1);

            // A sunk block was moved to the Map layer, which hides it from GetBlock. Putting it
            // back above -1 (for example from -1 back to 0) returns it to the Block layer so it
            // can be pushed again.
            if (undo.obj.tag == "Block")
            {
                if (undo.obj.transform.position.y > -1f)
                {
                    undo.obj.layer = LayerMask.NameToLayer("Block");
                }
            }
        }
    }

    /// <summary>
    /// Hides every overlay and disables the buttons, so nothing is usable until the start sequence
    /// enables them.
    /// </summary>
    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
        }
        else if (singleton != this)
        {
            Destroy(gameObject);
        }

        braindImage.gameObject.SetActive(false);

        ButtonActive(false);

        confirmWindow.SetActive(false);

        nextButton.gameObject.SetActive(false);

        getReadyImage.gameObject.SetActive(false);
        stageStartImage.gameObject.SetActive(false);
        stageClearImage.gameObject.SetActive(false);

        stageStartParticle.gameObject.SetActive(false);
        stageClearParticle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles hint, retry, return and undo together. The next button is shown and hidden
    /// separately.
    /// </summary>
    void ButtonActive(bool stat)
    {
        hintButton.interactable = stat;
        retryButton.interactable = stat;
        returnButton.interactable = stat;
        undoButton.interactable = stat;
    }

    /// <summary>
    /// Hides the hint button when no hint label exists for the current language, then plays an
    /// opening label. The ENG branch tries two labels in turn and plays nothing if neither exists.
    /// The other branch calls Play with an empty string when its label is missing.
    /// </summary>
    void Start()
    {
        if (PlayerData.Language == "ENG")
        {
            if (!SRF.IsExistLabel("Hints"))
            {
                hintButton.gameObject.SetActive(false);
            }

            if (SRF.IsExistLabel("英語プロローグ"))
            {
                SRF.Play("英語プロローグ");
            }
            else if (SRF.IsExistLabel("プロローグ"))
            {
                SRF.Play("プロローグ");
            }
        }
        else
        {
            if (!SRF.IsExistLabel("ヒント"))
            {
                hintButton.gameObject.SetActive(false);
            }

            if (SRF.IsExistLabel("プロローグ"))
            {
				Debug.Log("プロローグ開始");
                SRF.Play("プロローグ");
            }
            else
            {
                SRF.Play("");
            }
        }
    }

    /// <summary>
    /// Update calls this every frame while Mode is Init. The isStartEffect guard stops repeat calls
    /// until the coroutine switches Mode to Main.
    /// </summary>
    void StageStart()
    {
        if (isStartEffect)
        {
            return;
        }

        // The player must exist here; if it did not, GetComponent would be called on null.
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        playerUnit = player.GetComponent<Unit3D>();

        undoList.Add(new UndoData(player));

        GameObject[] blocks = GameObject.FindGameObjectsWithTag("Block");

        foreach (var block in blocks)
        {
            undoList.Add(new UndoData(block));
        }

        StartCoroutine(StageStartCoroutine());
    }

    /// <summary>
    /// The sequence is a 1 s fade-in, a spinning get-ready image, a 0.5 s hold, and the start image
    /// and particles for 1 s. Only after all of that does Mode become Main and the buttons enable.
    /// </summary>
    IEnumerator StageStartCoroutine()
    {
        isStartEffect = true;

        ButtonActive(false);

        FadeScreen.FadeIn(1f);

        yield return new WaitForSeconds(1f);

        {
            float time = 1f;
            float currentTime = 0f;

            getReadyImage.gameObject.transform.localPosition = Vector3.zero;

            getReadyImage.gameObject.SetActive(true);

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                // Over one second this spins five full turns (1800 degrees) while shrinking from
                // 16x to 1x. At 0.5 s the angle is 900 and the scale is 8.5.
                getReadyImage.gameObject.transform.eulerAngles = new Vector3(0f, 0f, Mathf.Clamp01(currentTime / time) * 1800f);
                getReadyImage.gameObject.transform.localScale = Vector3.one * (16f - 15f * Mathf.Clamp01(currentTime / time));

                yield return null;
            }
        }

        // The last frame can stop short of the end values, so the final scale and rotation are set
        // exactly.
        getReadyImage.gameObject.transform.localScale = Vector3.one;
        getReadyImage.gameObject.transform.eulerAngles = Vector3.zero;

        yield return new WaitForSeconds(0.5f);

        getReadyImage.gameObject.SetActive(false);

        Sound.PlaySE("power32");

        stageStartParticle.gameObject.SetActive(true);

        stageStartParticle.Play();

        stageStartImage.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        stageStartImage.gameObject.SetActive(false);

        stageStartImage.gameObject.transform.localScale = Vector3.one;

        stageStartParticle.gameObject.SetActive(false);

        Mode = gState.Main;

        ButtonActive(true);

        isStartEffect = false;
    }

    /// <summary>
    /// Mode switches to Finish before the coroutine starts, so Update stops taking input and the
    /// goal check cannot trigger a second time.
    /// </summary>
    void StageClear()
    {
        Sound.PlayBGM("ontama_win");

        Mode = gState.Finish;

        ButtonActive(false);

        StartCoroutine(StageClearCoroutine());
    }

    /// <summary>
    /// Plays the same spin-in as the start image, turns the player to angle 180 and triggers its
    /// animations. It then records the clear flag and grows the next button from 0 to full size
    /// over 0.2 s.
    /// </summary>
    IEnumerator StageClearCoroutine()
    {
        {
            float time = 1f;
            float currentTime = 0f;

            stageClearImage.gameObject.transform.localPosition = Vector3.zero;
            stageClearImage.gameObject.SetActive(true);

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                stageClearImage.gameObject.transform.eulerAngles = new Vector3(0f, 0f, Mathf.Clamp01(currentTime / time) * 1800f);
                stageClearImage.gameObject.transform.localScale = Vector3.one * (16f - 15f * Mathf.Clamp01(currentTime / time));

                yield return null;
            }

            stageClearImage.gameObject.transform.localScale = Vector3.one;
            stageClearImage.gameObject.transform.eulerAngles = Vector3.zero;

            stageClearParticle.gameObject.SetActive(true);

            stageClearParticle.Play();

            playerUnit.AngleY = 180f;

            playerUnit.GetAnimator.SetTrigger("Kururi");

            yield return new WaitForSeconds(1f);

            playerUnit.GetAnimator.SetBool("LoopSwing", true);

            {
                string stageName = SRF.STAGE;

                // The flag is written only when it is not already set. It persists when
                // OnClickNextButton calls PlayerData.Save.
                if (!PlayerData.IsStageCleared(stageName))
                {
                    PlayerData.SetStageClearFlag(stageName);
                }

                time = 0.2f;
                currentTime = 0f;

                nextButton.gameObject.SetActive(true);

                while (currentTime < time)
                {
                    currentTime += Time.deltaTime;

                    nextButton.transform.localScale = Vector3.one * Mathf.Clamp01(currentTime / time);

                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Saves the player data before the scene load begins.
    /// </summary>
    public void OnClickNextButton(GameObject obj)
    {
        Sound.PlaySE("kettei-02");

        StartCoroutine(PushButtonMotion(obj));

        playerUnit.GetAnimator.SetBool("LoopSwing", false);
        playerUnit.GetAnimator.SetTrigger("Kururi");

        PlayerData.Save();

        SceneMgr.LoadSceneAnync("Stage", 0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        // While SRF.singleton.enabled is true, the state machine and all input are suspended.
        if (SRF.singleton.enabled)
        {
            return;
        }

        switch (Mode)
        {
            case gState.Init:
                StageStart();
                break;
            case gState.Main:
                {
                    // Clears the stage once the player has finished moving and stands on a tile
                    // whose NickName matches the goal name.
                    if (!playerUnit.isMoving && Map.GetMap(playerUnit).NickName == "ゴール")
                    {
                        StageClear();
                    }

                    // GetKey fires on every frame the key is held. Repeats are limited by the
                    // button interactable checks in the handlers: about 3.2 s for return and about
                    // 0.21 s for undo.
                    if (Input.GetKey(KeyCode.Escape))
                    {
                        OnClickReturnButton(returnButton.gameObject);
                    }
                    else if (Input.GetKey(KeyCode.R))
                    {
                        OnClickAndoButton(undoButton.gameObject);
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        OnDragStart();
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        OnDragEnd();
                    }
                    if (isDrag)
                    {
                        OnFlic();
                    }
                }
                break;
            case gState.Finish:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Keyboard movement is polled here at the physics rate, while mouse drags are read in Update.
    /// </summary>
    void FixedUpdate()
    {
        if (SRF.singleton.enabled)
        {
            return;
        }

        switch (Mode)
        {
            case gState.Init:
                break;
            case gState.Main:
                {
					OnClickKey();
                }
                break;
            case gState.Finish:
                break;
            default:
                break;
        }
    }

    void OnDragStart()
    {
        isDrag = true;
        currentMousePos = Input.mousePosition;
    }

    void OnDragEnd()
    {

        isDrag = false;
    }

    /// <summary>
    /// The finger must move more than 25 pixels from the anchor, and vertical motion is checked
    /// before horizontal. A successful step moves the anchor to the current mouse position, so a
    /// long drag steps once per 25 pixels. A blocked step only turns the player to face that way.
    /// </summary>
    void OnFlic()
    {
        Vector3 mousePos = Input.mousePosition;
        float x = mousePos.x - currentMousePos.x;
        float y = mousePos.y - currentMousePos.y;

        if (y < -25f)
        {
            if (MovePlayer(playerUnit.transform.position + Vector3.back))
            {
                currentMousePos = Input.mousePosition;
            }
            else
            {
                playerUnit.AngleY = 180f;
            }
        }
        else if (y > 25f)
        {
            if (MovePlayer(playerUnit.transform.position + Vector3.forward))
            {
                currentMousePos = Input.mousePosition;
            }
            else
            {
                playerUnit.AngleY = 0f;
            }
        }
        else if (x < -25f)
        {
            if (MovePlayer(playerUnit.transform.position + Vector3.left))
            {
                currentMousePos = Input.mousePosition;
            }
            else
            {
                playerUnit.AngleY = 270f;
            }
        }
        else if (x > 25f)
        {
            if (MovePlayer(playerUnit.transform.position + Vector3.right))
            {
                currentMousePos = Input.mousePosition;
            }
            else
            {
                playerUnit.AngleY = 90f;
            }
        }
    }

    /// <summary>
    /// Takes the direction from KeyController or the arrow keys. Vertical moves are tried only when
    /// key.x is zero, and horizontal moves only when key.y is zero. A successful move ends any drag
    /// so the two inputs do not both step. A blocked move turns the player: 0 forward, 180 back, 90
    /// right, 270 left.
    /// </summary>
    void OnClickKey()
    {
        Vector2 key = KeyController.GetPressKey();

        if(key.x == 0f)
        {
            if (key.y == 1 || Input.GetKey(KeyCode.UpArrow))
            {
                if (MovePlayer(playerUnit.transform.position + Vector3.forward))
                {
                    isDrag = false;

                }
                else
                {
                    playerUnit.AngleY = 0f;
                }
            }
            else if (key.y == -1 || Input.GetKey(KeyCode.DownArrow))
            {
                if (MovePlayer(playerUnit.transform.position + Vector3.back))
                {
                    isDrag = false;
                }
                else
                {
                    playerUnit.AngleY = 180f;
                }
            }
        }

        if (key.y == 0f)
        {
            if (key.x == 1 || Input.GetKey(KeyCode.RightArrow))
            {
                if (MovePlayer(playerUnit.transform.position + Vector3.right))
                {
                    isDrag = false;
                }
                else
                {
                    playerUnit.AngleY = 90f;
                }
            }
            else if (key.x == -1 || Input.GetKey(KeyCode.LeftArrow))
            {
                if (MovePlayer(playerUnit.transform.position + Vector3.left))
                {
                    isDrag = false;
                }
                else
                {
                    playerUnit.AngleY = 270f;
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when a step or a push has started. It rejects the move while a block
    /// slides or the player moves, when the tile is missing, when MoveType is above 0, when the
    /// tile is too high, when a unit is there, or when a block there cannot be pushed.
    /// </summary>
    bool MovePlayer(Vector3 pos)
    {
        if (isBlockMoving)
        {
            return false;
        }

        if (playerUnit.isMoving)
        {
            return false;
        }

        Map map = Map.GetMap(pos);

        if (map == null)
        {
            return false;
        }

        if (map.MoveType > 0)
        {
            return false;
        }

        // The tile may be at most 0.5 above the player's footing. Example: player Y 1 on a tile of
        // Y 1 gives 1 - 0 = 1, which is rejected; a tile of Y 0 gives 0, which is allowed.
        if (map.Y - (playerUnit.Y - 1f) > 0.5f)
        {
            return false;
        }

        Unit3D playerOrEnemy = UnitMgr.GetUnit(pos);

        if (playerOrEnemy != null)
        {
            return false;
        }

        GameObject block = GetBlock(pos);

        if (block != null)
        {
            if (IsMovableBlock(block))
            {
                MoveBlock(block);

                // On a push, the undo snapshot is taken by the block coroutine after it finishes,
                // not here.
                playerUnit.Move(pos, 0.2f);
            }
            else
            {
                return false;
            }
        }
        else
        {
            playerUnit.Move(pos, 0.2f);

            AddUndoListOnlyPlayer(pos);
        }

        return true;
    }


    /// <summary>
    /// Casts a 0.9-wide box straight down from 50 units above pos, hitting only the Block layer.
    /// The box fits inside one tile, so blocks on neighbouring tiles are not detected. Returns null
    /// when nothing is hit.
    /// </summary>
    GameObject GetBlock(Vector3 pos)
    {
        int mask = 1 << LayerMask.NameToLayer("Block");
        Vector3 start = pos + Vector3.up * 50;
        Vector3 whd = Vector3.one * 0.45f;
        RaycastHit hit;

        if (Physics.BoxCast(start, whd, Vector3.down, out hit, Quaternion.identity, Mathf.Infinity, mask))
        {
            return hit.transform.gameObject;
        }

        return null;
    }

    /// <summary>
    /// The push direction comes from the block's position relative to the player: x is compared
    /// before z. The target tile must exist and have MoveType 0 or 1, sit no more than 0.2 above
    /// the block's footing, and hold no other block. MoveType 1 is accepted here even though the
    /// player may not enter it, so a block can slide in and sink.
    /// </summary>
    bool IsMovableBlock(GameObject block)
    {
        Vector3 moveVector = Vector3.zero;

        if (block.transform.position.x < playerUnit.X)
        {
            moveVector = Vector3.left;
        }
        else if (block.transform.position.x > playerUnit.X)
        {
            moveVector = Vector3.right;
        }
        else if (block.transform.position.z < playerUnit.Z)
        {
            moveVector = Vector3.back;
        }
        else if (block.transform.position.z > playerUnit.Z)
        {
            moveVector = Vector3.forward;
        }

        Map map = Map.GetMap(block.transform.position + moveVector);

        if (map == null)
        {
            return false;
        }

        if (map.MoveType > 1)
        {
            return false;
        }
        
        if (map.Y - (block.transform.position.y - 1f) > 0.2f)
        {
            return false;
        }

        if (GetBlock(block.transform.position + moveVector) != null)
        {
            return false;
        }

        return true;
    }

    void MoveBlock(GameObject block)
    {
        StartCoroutine(BlockMoveCorutine(block));
    }

    /// <summary>
    /// Slides the block one tile every 0.2 s for as long as IsMovableBlock allows. The slide stops
    /// early for a block whose name contains the checked string, or on landing on a MoveType 1
    /// tile. There it sinks one unit and moves to the Map layer, so GetBlock and further pushes
    /// ignore it.
    /// </summary>
    IEnumerator BlockMoveCorutine(GameObject block)
    {
        isBlockMoving = true;

        Vector3 moveVector = Vector3.zero;

        if (block.transform.position.x < playerUnit.X)
        {
            moveVector = Vector3.left;
        }
        else if (block.transform.position.x > playerUnit.X)
        {
            moveVector = Vector3.right;
        }
        else if (block.transform.position.z < playerUnit.Z)
        {
            moveVector = Vector3.back;
        }
        else if (block.transform.position.z > playerUnit.Z)
        {
            moveVector = Vector3.forward;
        }

        // These values are recomputed at the top of each loop pass. The loop runs only if the
        // first IsMovableBlock check passes.
        Vector3 start = block.transform.position;
        Vector3 end = start + moveVector;
        Vector3 distance = end - start;

        while (IsMovableBlock(block))
        {
            start = block.transform.position;
            end = start + moveVector;
            distance = end - start;

            float currentTime = 0f;
            float time = 0.2f;

            Sound.PlaySE("Swing03");

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                block.transform.position = start + distance * Mathf.Clamp01(currentTime / time);

                yield return null;
            }

            // Snapping to end removes any drift from the interpolation, so the next tile lookup
            // uses an exact position.
            block.transform.position = end;

            if (block.name.Contains("スターブロック"))
            {
                break;
            }

            if (Map.GetMap(block.transform.position).MoveType == 1)
            {
                break;
            }
        }

        if (Map.GetMap(block.transform.position).MoveType == 1)
        {
            Sound.PlaySE("fall06");

            Emitter.Play("PS_Splash", block.transform.position);

            start = block.transform.position;
            end = block.transform.position + Vector3.down;
            distance = end - start;

            float currentTime = 0f;
            float time = 0.2f;

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                block.transform.position = start + distance * Mathf.Clamp01(currentTime / time);

                yield return null;
            }

            block.transform.position = end;

            block.layer = LayerMask.NameToLayer("Map");
        }
        
        // The snapshot is taken before isBlockMoving clears, so an undo cannot run before the new
        // state is recorded.
        AddUndoList();

        isBlockMoving = false;
    }

    /// <summary>
    /// Plays the hint label for the current language, but only if it exists. Start hides this
    /// button when it does not.
    /// </summary>
    public void OnClickHintButton(GameObject btn)
    {
        if (SRF.singleton.enabled)
        {
            return;
        }

        Sound.PlaySE("kettei-02");

        StartCoroutine(PushButtonMotion(btn));

        if (SRF.IsExistLabel(PlayerData.Language == "ENG" ? "Hints" : "ヒント"))
        {
            if (PlayerData.Language == "ENG")
            {
                SRF.Play("Hints");
            }
            else
            {
                SRF.Play("ヒント");
            }
        }
    }

    /// <summary>
    /// Refuses while SRF is enabled, while the button is mid-cooldown or while a block slides. With
    /// nothing to undo it plays a cancel sound; otherwise it restores the previous snapshot with
    /// only a 0.01 s cooldown so held R repeats quickly.
    /// </summary>
    public void OnClickAndoButton(GameObject btn)
    {
        if (SRF.singleton.enabled)
        {
            return;
        }

        if (!undoButton.interactable)
        {
            return;
        }

        if (isBlockMoving)
        {
            return;
        }

        if (undoCnt < 1)
        {
            Sound.PlaySE("cancel-01");

            StartCoroutine(PushButtonMotion(btn));
        }
        else
        {
            Sound.PlaySE("kettei-02");

            StartCoroutine(PushButtonMotion(btn, 0.01f));

            Undo();
        }
    }

    /// <summary>
    /// Shows the retry text and hides the return text. OnClickDecisionButton later reads which one
    /// is active to choose the scene.
    /// </summary>
    public void OnClickRetryButton(GameObject btn)
    {
        if (SRF.singleton.enabled)
        {
            return;
        }

        Sound.PlaySE("kettei-02");

        StartCoroutine(PushButtonMotion(btn));

        retryConfirmText.gameObject.SetActive(true);
        returnConfirnText.gameObject.SetActive(false);

        StartCoroutine(OpenWindowMotion(confirmWindow));
    }

    public void OnClickReturnButton(GameObject btn)
    {
        if (SRF.singleton.enabled)
        {
            return;
        }

        if (!returnButton.interactable)
        {
            return;
        }

        Sound.PlaySE("kettei-02");

        // The 3 s cooldown keeps a held Escape key from reopening the window on every frame.
        StartCoroutine(PushButtonMotion(btn,3f));

        retryConfirmText.gameObject.SetActive(false);
        returnConfirnText.gameObject.SetActive(true);

        StartCoroutine(OpenWindowMotion(confirmWindow));
    }

    /// <summary>
    /// Mode is set to Finish so no input is taken during the load. The scene loaded depends on
    /// which confirm text the window is showing.
    /// </summary>
    public void OnClickDecisionButton(GameObject btn)
    {
        Mode = gState.Finish;

        Sound.PlaySE("kettei-01");

        StartCoroutine(PushButtonMotion(btn));

        if (retryConfirmText.gameObject.activeInHierarchy)
        {
            SceneMgr.LoadSceneAnync("Game", 0.2f);
        }
        else if (returnConfirnText.gameObject.activeInHierarchy)
        {
            SceneMgr.LoadSceneAnync("Stage", 0.5f);
        }
    }

    /// <summary>
    /// Deletes the player before the map reloads and finds the player again afterwards, since the
    /// old Unit3D reference no longer applies.
    /// </summary>
    IEnumerator RetryCorutine()
    {
        FadeScreen.FadeOut(0.5f);

        yield return new WaitForSeconds(0.5f);

        confirmWindow.SetActive(false);

        playerUnit.Delete();

        SRF.ReloadMap();

        playerUnit = GameObject.FindGameObjectWithTag("Player").GetComponent<Unit3D>();

        FadeScreen.FadeIn(0.5f);
    }

    public void OnClickCancelButton(GameObject btn)
    {
        Sound.PlaySE("cancel-02");

        StartCoroutine(PushButtonMotion(btn));

        StartCoroutine(CloseWindowMotion(confirmWindow));
    }


    /// <summary>
    /// Disables the button, shrinks it from 1.5x to 1x over 0.2 s, then re-enables it after
    /// disableTime. The handlers rely on this window through their interactable checks.
    /// </summary>
    IEnumerator PushButtonMotion(GameObject obj, float disableTime = 0.2f)
    {
        Button btn = obj.GetComponent<Button>();
        btn.interactable = false;

        {
            float time = 0.2f;
            float currentTime = 0f;

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                var scale = 1.5f - Mathf.Clamp01(currentTime / time) * 0.5f;

                obj.transform.localScale = new Vector2(scale, scale);

                yield return null;
            }
        }

        obj.transform.localScale = Vector2.one;

        yield return new WaitForSeconds(disableTime);

        btn.interactable = true;
    }

    /// <summary>
    /// Drops the window from y 450 to -20 over 0.2 s and then settles it at 0 over another 0.2 s.
    /// At 0.1 s into the first stage it is at 450 - 235 = 215.
    /// </summary>
    IEnumerator OpenWindowMotion(GameObject obj)
    {
        {
            float time = 0.2f;
            float currentTime = 0f;

            obj.transform.localPosition = new Vector2(0f, 450f);

            obj.SetActive(true);

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                obj.transform.localPosition = new Vector2(0f, 450f - Mathf.Clamp01(currentTime / time) * 470f);

                yield return null;
            }

            time = 0.2f;
            currentTime = 0f;

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                obj.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 20f);

                yield return null;
            }
        }
    }

    /// <summary>
    /// After a 0.1 s pause the window dips to -20, then rises to 450. Only after that is it
    /// deactivated along with braindImage.
    /// </summary>
    IEnumerator CloseWindowMotion(GameObject obj)
    {
        yield return new WaitForSeconds(0.1f);

        {
            float time = 0.2f;
            float currentTime = 0f;

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                obj.transform.localPosition = new Vector2(0f, 0f - Mathf.Clamp01(currentTime / time) * 20f);

                yield return null;
            }

            time = 0.2f;
            currentTime = 0f;

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;

                obj.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 470f);

                yield return null;
            }
        }

        obj.SetActive(false);

        braindImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Holds one tracked object and its position history. The constructor stores the starting
    /// position, so each list begins with one entry, matching an undo count of 0.
    /// </summary>
    class UndoData
    {
        public GameObject obj;
        public List<Vector3> posList = new List<Vector3>();

        public UndoData(GameObject obj)
        {
            this.obj = obj;
            posList.Add(obj.transform.position);
        }
    }
}
