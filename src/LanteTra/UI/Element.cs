/*
 * Implements one node of a retained-mode UI tree drawn through Unity game objects. Each node holds
 * parent, child and sibling links, a pooled game object, an optional material, layout units,
 * visibility flags, a rotation, an animation queue, attributes and event handlers. Appending and
 * cutting keep the node links and the Unity transform hierarchy in step, and layout changes raise
 * rebuild flags that climb toward the root. Materials and game objects come from static last-in
 * first-out pools: UpdateCash fills or trims them one step at a time, and Remove refills them.
 * Update advances one queued animation per node and then recurses into the children, so calling it
 * on the root each frame drives the whole tree.
 */
using LanteTra.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Math;


namespace LanteTra.UI
{
  /// <summary>
  /// Children form a doubly linked sibling list: parentNode points up, firstChild is the head, and
  /// nextElement/previousElement link siblings, with the head's previousElement null. Every method
  /// that relinks nodes (Append, SetNext, Cut, Remove) must keep these four fields and
  /// goTransform.parent consistent.
  /// </summary>
  public class Element
  {

    /// <summary>
    /// Shared shader that UpdateCash uses when it pre-creates pooled materials.
    /// </summary>
    protected static Shader shaderNormal;

    /// <summary>
    /// Runs once before the type is first used, so both pools exist before any constructor calls
    /// InitGO. The capacity of 300 sits well above the 100 entries UpdateCash trims back to.
    /// </summary>
    static Element() {
      shaderNormal = Shader.Find("LanteTra/GUI/SharedNormal");
      materialCash = new List<Material>(300);
      objectsCash = new List<CashedObject>(300);
    }

    /// <summary>
    /// The parameterless constructor runs first and sets owner to GUI.active; this constructor then
    /// replaces it with the given manager.
    /// </summary>
    public Element(GUI owner):this()
    {
      this.owner = owner;
    }

    /// <summary>
    /// Calls the virtual InitGO while the base constructor runs, so a derived override executes
    /// before its own class's constructor body and can rely only on static state and the base
    /// fields set above it. bNeedRebuild is raised here while parentNode is still null, so only
    /// this element's own flag changes.
    /// </summary>
    public Element()
    {
      _position = Vector3.zero;
      _rotation = Quaternion.identity;
      rotationMatrix = worldRotateMatrix = Matrix2x2.Identity();
      localX = new Vector2(1f, 0f);
      localY = new Vector2(0f, 1f);
      attr = new Dictionary<string, object>(5);
      iUID = GUI.GetNextId();
      position = EPosition.absolute;
      bNeedRebuild = true;
      haveOuterElement = false;
      isOuterElement = false;
      obstruct3D = true;
      cashedObject = InitGO();
      // gameObject and goTransform are readonly copies taken from the pooled object, so they stay
      // the same for the element's whole lifetime, including after Remove hands the object back to
      // the pool.
      gameObject = cashedObject.gameObject;
      goTransform = cashedObject.goTrans;
      gameObject.layer = 20;
      v2Position = Vector2.zero;
      _id = null;
      cursor = CursorType.inherit;
      _is3d = false;
      _zIndex = 1;
      curentZIndex = 1;
      bVisible = true;
      realVisible = true;
      parentNode = null;
      _color = new Color(1f, 1f, 1f, 1f);
      _scale = new Vector2(1f, 1f);
      _textureOffset = new Vector4(0f, 0f, 1f, 1f);
      // owner defaults to the active GUI. Append later rebinds the whole subtree through SetOwner
      // when the new parent has a different owner.
      owner = GUI.active;
      testPointType = PointTestType.rectangle;
    }

    /// <summary>
    /// Static pools shared by every element. GetMaterial and GetObject take entries from the end of
    /// the list, and ReleaseMaterial and ReleaseObject push entries onto the end.
    /// </summary>
    static List<Material> materialCash;
    static List<CashedObject> objectsCash;


    public Element eventReference;
    protected bool _is3d;
    public bool notGeneratingEvent;
    public bool haveOuterElement;
    public bool isOuterElement;
    /// <summary>
    /// Element whose bounds clip this one. DisableClipping points it at the element itself.
    /// </summary>
    public Element clippingBy;
    /// <summary>
    /// Free-form per-element attributes. The tab-focus code keeps _tabGroup, _tabRoot, _tabCurrent
    /// and _tabIndex here. Remove clears the dictionary and sets it to null.
    /// </summary>
    public Dictionary<string, object> attr;

    ContextMenu _contextMenu;

    /// <summary>
    /// Система кэширования объектов
    /// </summary>
    public static void PrepareToReload()
    {
      // Only pooled entries are destroyed; objects and materials still held by live elements are
      // left alone. The emptied lists are refilled later by UpdateCash or by releases.
      foreach (var obj in objectsCash) obj.Remove();
      objectsCash.Clear();
      foreach (var mat in materialCash) UnityEngine.Object.Destroy(mat);
      materialCash.Clear();
    }
    
    /// <summary>
    /// Pops the most recently released material, so reuse is last-in first-out. It resets only
    /// _Color, _uvOffset and _MainTex. Keywords enabled by the Render_* methods and any other
    /// shader properties a previous owner set are carried over.
    /// </summary>
    protected static Material GetMaterial(Shader shader)
    { 
      var count = materialCash.Count; // получаем количество объектов в кэше
      if (count == 0) return new Material(shader); //если в кэше нет объектеов - возвращаем новый
      var result = materialCash[count - 1]; //берем последний элемент
      // The shader is reassigned only on a mismatch, so a pooled material that already uses the
      // requested shader is not switched.
      if (result.shader != shader) result.shader = shader; //если шейдер не совпадает - заменяем
      materialCash.RemoveAt(count - 1); //удаляем последний элемент в листе
      result.SetColor("_Color", Color.white); //устанавливаем готовые к работе
      result.SetVector("_uvOffset", Vector4.zero);
      result.SetTexture("_MainTex",null);
      return result; // возвращаем;
    }

    protected static void ReleaseMaterial(Material material)
    {
      // The renderQueue property can change the queue of a material in use, so the queue is reset
      // when the material returns to the pool rather than when it is reused.
      if (material.renderQueue != 3000) material.renderQueue = 3000; //корректируем очередь рендера
      materialCash.Add(material); //добавляем в список
    }

    public Element parentNode; //родительский элемент
    public Element firstChild; //указатель на первое дочернее
    public Element nextElement; //указатель на следующее
    public Element previousElement; //указатель на пред

    protected bool bVisible; //видимост
    /// <summary>
    /// Whether the element is actually active, which requires its own bVisible and every ancestor
    /// to be shown. Show, Hide and Append keep it updated.
    /// </summary>
    public bool realVisible;
    protected bool bIsPassive; //pasive
    public readonly int iUID; //ключ
    /// <summary>
    /// Absolute position, in the same space as clientRect: SetPosition adds the parent's v2Position
    /// to the relative value it is given.
    /// </summary>
    public Vector2 v2Position; //позиция
    public GUI owner;
    public Vector2 v2Size; //размер
    public CursorType cursor;
    int _zIndex;
    public int curentZIndex;

    float _scrollX; //скролл в пикселях
    float _scrollY;

    protected StyleRect _clientRect; //границы комманки
    public StyleRect cropRect; //границы кропа
    StyleRect _pixelSizeCorrect; //смещение клиагн рейнджа

//Идентификация
    protected string _id;

    /// <summary>
    /// Кэширование объекта
    /// </summary>
    protected static CashedObject GetObject(CashedObjectContent contentMask)
    {
      // Scans backwards from the end for the newest pooled object whose mask equals the requested
      // content exactly; a mask with extra or missing flags never matches. Example: with a pool of
      // [A(none), B(MeshObject), C(none)], a request for none returns C and leaves [A, B]. With no
      // match, a fresh object is built.
      var count = objectsCash.Count;
      if (count != 0)
        for (var i = count - 1; i >= 0; i--)
        {
          var embody = objectsCash[i];
          if (embody.mask == contentMask)
          {
            objectsCash.RemoveAt(i);
            embody.Restore();
            return embody;
          }
        }
        return new CashedObject(contentMask);
    }

    protected static void ReleaseObject(CashedObject cashedObject)
    { //Очистка игрового объекта
      cashedObject.Release();
      // Objects with the prefab mask are removed instead of pooled. Objects with any other mask go
      // back to the pool after Release.
      if (cashedObject.mask != CashedObjectContent.prefab)
        objectsCash.Add(cashedObject);
      else
      cashedObject.Remove();
    }

    protected bool _bnr; //еобходим предпросчет
    public bool bChildNeedRebuild; //необходим предпросчет дочерних элементов

    public readonly Transform goTransform;
    public readonly GameObject gameObject;
    public readonly CashedObject cashedObject;

    protected Material material;
    protected bool materialIsShared;

    String _name;
    public Vector2 boundsInParent; //границыы для дочерних элементов. (-1 - игнорировать)
    public float calcelatedOffsetTop;
    public float calcelatedOffsetLeft;
    public bool hasCalcalatedChilds;
    public bool obstruct3D;

    /// <summary>
    /// Layout mode, absolute by default; the style values left and top select the calculated modes.
    /// Any value other than EPosition's default makes bNeedRebuild go to the parent's own flag
    /// instead of the ancestors' child flags.
    /// </summary>
    public EPosition position;

    /// <summary>
    ///  регулирует  обновление кеша при разной частоте обновления
    /// </summary>
    internal static void UpdateCash()
    {

      // Each call moves each pool at most one step toward a band of 50 to 100 entries. Below 50 it
      // adds one new entry, above 100 it destroys the last one, and in between it does nothing. A
      // pool emptied by PrepareToReload therefore needs 50 calls to refill. New objects always
      // carry the MeshObject mask, so only requests for that exact mask reuse the prefilled
      // objects.
      bool cashUpdated = false;

      int count = materialCash.Count;
      if (count < 50)
      {
        materialCash.Add(new Material(shaderNormal));
        cashUpdated = true;

      }
      else if (count > 100)
      {
        Material mat = materialCash[count - 1];
        UnityEngine.Object.Destroy(mat);
        materialCash.RemoveAt(count - 1);
        cashUpdated = true;
      }


      count = objectsCash.Count;
      if (count < 50)
      {
        objectsCash.Add(new CashedObject(CashedObjectContent.MeshObject));
        cashUpdated = true;
      }
      else if (count > 100)
      {
        CashedObject obj = objectsCash[count - 1];
        obj.Remove();
        objectsCash.RemoveAt(count - 1);
        cashUpdated = true;
      }


    }

    /// <summary>
    /// Only stores the flag. Append copies a 3d parent's flag onto each child, and the rotation and
    /// worldPosition setters refuse to act while the flag is false.
    /// </summary>
    public virtual bool is3d
    {
      set
      {
        _is3d = value;
      }
      get
      {
        return (_is3d);
      }
    }

    /// <summary>
    /// notGeneratingEvent is also checked by SetOuter(bool, Element) before it marks the parent.
    /// </summary>
    public Element IgnoreEvents(bool ignore = true) {
      this.notGeneratingEvent = ignore;
      return this;
    }

    /// <summary>
    /// Makes the element clip against itself and marks it outer, without touching the parent's
    /// haveOuterElement flag.
    /// </summary>
    public Element DisableClipping() {
      clippingBy = this;
      isOuterElement = true;
      return this;
    }

    /// <summary>
    /// The parent is flagged as having an outer child only when a parent exists and this element
    /// generates events. The single-argument overload below flags the parent whether or not events
    /// are ignored.
    /// </summary>
    public Element SetOuter(bool outer = true, Element clippingBy = null) {
      isOuterElement = outer;
      this.clippingBy = clippingBy;
      if (parentNode != null && !notGeneratingEvent) parentNode.haveOuterElement = true;
      return this;
    }

    public Element SetOuter(Element clippingBy) {
      isOuterElement = true;
      this.clippingBy = clippingBy;
      if (parentNode != null) parentNode.haveOuterElement = true;
      return this;
    }

    /// <summary>
    /// Stores true, so the name acts as a presence flag that CheckAttribute can test.
    /// </summary>
    public Element SetAttribute(string name) {
      attr[name] = true;
      return this;
    }
    public Element SetAttribute(string name,object val) {
      attr[name] = val;
      return this;
    }

    public bool CheckAttribute(string name) => attr.ContainsKey(name);
    /// <summary>
    /// Throws KeyNotFoundException when the name is absent and InvalidCastException when the stored
    /// value is not a T, so call CheckAttribute first when the key may be missing. After Remove,
    /// attr is null and every attribute call fails.
    /// </summary>
    public T GetAttribute<T>(string name) => (T)attr[name];



    /// <summary>
    /// Detaches the previous menu from this element before attaching the new one, so the element
    /// refers to at most one menu at a time.
    /// </summary>
    public Element SetContextMenu<T>() where T: ContextMenu , new(){
      var cm = ContextMenu.Get<T>();
      if (_contextMenu != null) _contextMenu.RemoveFromElement(this);
      _contextMenu = cm;
      cm.AppendToElement(this);
      return this;
    }

    /// <summary>
    /// Safe to call with no menu set; the field simply stays null.
    /// </summary>
    public Element RemoveContextMenu() {
      if (_contextMenu != null)
        _contextMenu.RemoveFromElement(this);
      _contextMenu = null;
      return this;
    }

    public Element SetHint() {
      return this;
    }

    /// <summary>
    /// Resolves through owner, so it follows any change made by SetOwner.
    /// </summary>
    public Element root { get { return owner.rootNode; } }

    //Межэлеметовое позиционирование#
    public int zIndex
    {
      get
      {
        return _zIndex;
      }
      set
      {
        // Besides flagging a rebuild, the value sets the transform's z on the next SetPosition as
        // zIndex * 0.1, so zIndex 3 gives z 0.3. The transform does not move until then.
        _zIndex = value;
        bNeedRebuild = true;
      }
    }

    /// <summary>
    /// Returns null rather than throwing when the element is not a T.
    /// </summary>
    public T As<T>() where T : Element
    {
      return this as T;
    }

    public float scrollX
    {
      get { return _scrollX; }
      set
      {
        // Rounds to whole pixels by adding 0.5 and then truncating toward zero: 2.4 gives 2 and
        // 2.6 gives 3, while -2.6 gives -2 because the cast truncates -2.1.
        _scrollX = (int)(value + .5f);
        bNeedRebuild = true;
      }
    } //Смещение по X для скрола
    public float scrollY
    {
      get { return _scrollY; }
      set
      {
        _scrollY = (int)(value + .5f);
        bNeedRebuild = true;
      }
    } //Смещение по Y для скрола

    public StyleRect clientRect { get { return _clientRect; } }
    //Идентификация
    public string id {
      get { return (_id); }
      set
      {
        // An id can be set only once. Later assignments are logged and dropped, which keeps the
        // first registration with the owner intact.
        if (_id != null) { Console.Warrning("gui element #" + iUID + " alrady contain id definition (" + _id + "). The value ( " + value + ") was ignored"); return; }
        _id = value;
        if (owner == null) throw new Exception("element not attechet to gui manager");
        owner.RegisterId(_id, this);
      }
    }

    public Element SetId(string id) {
      this.id = id;
      return this;
    }
	
	/// <summary>
	/// Clearing the flag affects only this element. Raising it takes one of two paths. When a
	/// parent exists and this element's position is not EPosition's default, the parent's own flag
	/// is raised, which re-enters this setter and repeats upward. Otherwise every ancestor gets
	/// bChildNeedRebuild and keeps its own flag. Without a parent the loop does nothing.
	/// </summary>
	public bool bNeedRebuild {
		get { return(_bnr); }
		
		set{
			 _bnr=value;
			 if ( value)
			 {
				Element allpar = parentNode;
				if (allpar != null && position != default(EPosition))
				{
					allpar.bNeedRebuild = true;
				}
				else
				{
					while (allpar != null)
					{
						allpar.bChildNeedRebuild = true;
						allpar = allpar.parentNode;
					}
				}
			}
		}
	}
    /// <summary>
    /// Rebinds owner on this element and on every descendant, depth-first.
    /// </summary>
    private void SetOwner(GUI pGM)
    {
      Element pNext = firstChild;
      owner = pGM;
      while (pNext != null)
      {
        pNext.SetOwner(pGM);
        pNext = pNext.nextElement;
      }
    }

    /// <summary>
    /// Marking the material as shared keeps Remove from pushing it into the pool, where another
    /// element could receive it and have it reset.
    /// </summary>
    public Element SetSharedMaterial(Material material)
    {
      this.material = material;
      this.materialIsShared = true;
      cashedObject.meshRenderer.sharedMaterial = material;
      return this;
    }


    public Material GetMaterial() { return material; }

    /// <summary>
    /// The name is mirrored onto the game object, and it is the value GetChild(path) and the string
    /// indexer match against.
    /// </summary>
    public String name
    {
      get { return _name; }
      set { gameObject.name = _name = value; }
    }

    public Element SetName(string name)
    {
      gameObject.name = _name = name;
      return this;
    }

    //модификаторы
    public Vector2 childBounds //возвращает макимальные границы чайлдов исходя их граничных параметров
    {
      // Takes the per-axis maximum of the children's boundsInParent, starting from zero so
      // negative values such as -1 never win. Children with (10,50) and (30,20) give (30,50); no
      // children gives (0,0).
      get
      {
        var child = firstChild;
        var result = Vector2.zero;
        while (child != null)
        {
          if (result.x < child.boundsInParent.x) result.x = child.boundsInParent.x;
          if (result.y < child.boundsInParent.y) result.y = child.boundsInParent.y;
          child = child.nextElement;
        }
        return result;
      }
    }

    /// <summary>
    /// True when this element or any ancestor has obstruct3D set. The constructor sets obstruct3D
    /// to true, so the result is false only when every element up to the root has cleared it.
    /// </summary>
    public bool inheritedObstruction
    {
      get
      {
        Element elem = this;
        while (elem != null)
        {
          if (elem.obstruct3D) return true;
          elem = elem.parentNode;
        }
        return false;
      }
    }

    public Element SetObstruct(bool obstruct)
    {
      this.obstruct3D = obstruct;
      return this;
    }

    /// <summary>
    /// Called from the base constructor, and overrides can request a different content mask. The
    /// base requests an object with no content, so it never reuses the MeshObject entries that
    /// UpdateCash prefills.
    /// </summary>
    protected virtual CashedObject InitGO()
    {
      CashedObject result = GetObject (CashedObjectContent.none);
      return (result);
    }

    //счтатическое позиционирование 
    public void Cut()
    {//вырезаем элемент
      // Unlinks the element but leaves goTransform parented under the old parent's transform;
      // Append and SetNext re-parent it afterwards. The parent's rebuild flag is raised before
      // parentNode is cleared.
      if (parentNode == null)
      { Console.Warrning("Cutting non appended GUI #" + iUID); return; }
      parentNode.bNeedRebuild = true;
      // A head node has no previous sibling, so the parent's firstChild moves on to the next
      // sibling instead.
      if (previousElement != null)
      {
        previousElement.nextElement = nextElement;
        if (nextElement != null) nextElement.previousElement = previousElement;
      }
      else
      {
        parentNode.firstChild = nextElement;
        if (nextElement != null) nextElement.previousElement = null;
      }
      parentNode = null;
      previousElement = null;
      nextElement = null;

    }

    /// <summary>
    /// Returns this element, not the parent, so chained calls keep configuring the appended child.
    /// </summary>
    public Element AppendTo(Element pElem)
    {
      pElem.Append(this);
      return this;

    }

    public Element AppendToRoot()
    {
      owner.rootNode.Append(this);
      return this;
    }

    public Element AppendToRoot3d()
    {
      // Appends under the owner's 3d root, and Append then marks this element as 3d.
      owner.pRoot3dGUI.Append(this);
      return this;
    }


    //Эфекты
    public virtual Element FadeIn(float delay, Action cb = null) {
      // Shows the element first so it is active during the fade, then animates from the current
      // RGB at alpha 0 to the same RGB at alpha 1, ignoring the current alpha. A color of (1, 0.5,
      // 0, 0.4) fades from (1, 0.5, 0, 0) to (1, 0.5, 0, 1). The animation is queued behind any
      // animation already running.
      this.Show();
      var prew = color * new Color(1, 1, 1, 0);
      var cur = prew;
      cur.a = 1;
      Animate(delay, cb,
          new Animations.Color(prew, cur)
        );
      return this;
    }

    public Element FadeInRecursively(float delay) {
      FadeIn(delay);
      FadeInChildrenRecursively(delay);
      return this;
    }

    /// <summary>
    /// Only children whose own visibility flag is set are faded in, so explicitly hidden branches
    /// stay hidden.
    /// </summary>
    public Element FadeInChildrenRecursively(float delay) {
      var child = this.firstChild;
      while(child!=null) {
        if(child.bVisible) child.FadeInRecursively(delay);
        child = child.nextElement;
      }
      return this;
    }

    public virtual Element FadeOut(float delay, Action cb = null) {
      // Does nothing for an element that is not actually on screen. Otherwise it animates alpha
      // from 1 to 0 with RGB kept, then runs Hide before the caller's callback.
      if(!realVisible) return this;
      var prew = color * new Color(1, 1, 1, 0);
      var cur = prew;
      cur.a = 1;
      Animate(delay, () => {
        this.Hide();
        if(cb != null) cb();
      }, new Animations.Color(cur, prew));
      return this;
    }

    public Element FadeOutRecursively(float delay) {
      FadeOut(delay);
      FadeOutChildrenRecursively(delay);
      return this;
    }

    /// <summary>
    /// Children are only faded here, never hidden. When FadeOutRecursively is used, the parent's
    /// own FadeOut hides the whole subtree through Hide once its animation completes. Each child's
    /// fade is queued on that child's own animation queue.
    /// </summary>
    public Element FadeOutChildrenRecursively(float delay) {
      var child = this.firstChild;
      while(child != null) {
        if(child.bVisible) {
          var prew = child.color * new Color(1, 1, 1, 0);
          var cur = prew;
          cur.a = 1;
          child.Animate(delay, new Animations.Color(cur, prew));
          child.FadeOutChildrenRecursively(delay);
        }
        child = child.nextElement;
      }
      return this;
    }

    public Element FadeRemove(float deley) {
      // The element stays in the tree until the queued fade completes and then Remove runs. The
      // call is skipped when the element is not actually visible, so a hidden element is not
      // removed by it.
      if(!realVisible) return this;
      var prew = color * new Color(1, 1, 1, 0);
      var cur = prew;
      cur.a = 1;
      Animate(deley, () => {
        this.Remove();
      }, new Animations.Color(cur, prew));
      return this;
    }

    public Element Show()
    {
      // bVisible records this element's own wish to be shown, and realVisible records whether it
      // is actually active. The element is activated only when it was hidden and its parent is
      // actually visible, or when it has no parent. Otherwise only the wish is recorded, and the
      // element appears later through ShowChildren when its ancestor is shown.
      bNeedRebuild = true;
      if (!bVisible && (parentNode != null ? parentNode.realVisible : true))
      { 
        bVisible = true;
        bNeedRebuild = true;
        ShowAction();
        ShowChildren();
      }
      bVisible = true;
      return this;
    }

    public int childCount {
      get {
        // Walks the sibling list, so the cost grows by one step per child.
        var count = 0;
        var child = firstChild;
        while (child != null)
        {
          count++;
          child = child.nextElement;
        }
        return count;
      }
    }

    private void ShowChildren()
    {
      // Activates only descendants whose own bVisible is set and descends only through them, so a
      // child hidden by its own Hide keeps its whole subtree hidden.
      var pEl = firstChild;
      while (pEl != null)
      {
        if (pEl.bVisible)
        {
          pEl.ShowAction();
          pEl.ShowChildren();
        }
        pEl = pEl.nextElement;
      }
    }

    protected virtual void ShowAction()
    {
      realVisible = true;
      if (gameObject != null) gameObject.active = true;
    }

    public Element Hide()
    {
      // Clears only this element's own flag. Descendants are deactivated but keep their bVisible,
      // so a later Show restores exactly the ones that were visible before.
      bNeedRebuild = true;
      if (bVisible)
      { 
        bVisible = false;
        HideAction();
        HideChildren();
      }
      return this;
    }

    private void HideChildren()
    {
      for (var pEl = firstChild; pEl != null; pEl = pEl.nextElement)
      {
        if (pEl.bVisible)
        {
          pEl.HideAction();
          pEl.HideChildren();
        }
      }
    }

    protected virtual void HideAction()
    {
      realVisible = false;
      if (gameObject != null) gameObject.active = false;
    }
    float _rotationAngle;

    public float rotationAngle
    {
      // Takes degrees: the 2x2 matrix gets radians and the transform gets degrees. The world
      // matrix is the parent's world matrix times this element's own, and localX/localY are the
      // rotated axes that TestPoint projects onto. This setter does not touch the children's
      // cached world matrices.
      set
      {
        rotated = value == 0;
        rotationMatrix = Matrix2x2.Rotation((_rotationAngle = value) * Mathf.Deg2Rad);
        worldRotateMatrix = parentNode != null ? parentNode.worldRotateMatrix * rotationMatrix : rotationMatrix;
        localX = worldRotateMatrix.left;
        localY = worldRotateMatrix.up;
        goTransform.localRotation = Quaternion.Euler(0f, 0f, rotationAngle);
      }
      get { return _rotationAngle; }
    }

    public Element SetRotation(float angle) {
      this.rotationAngle = angle;
      return this;
    }



    //позиционирование в 2d
    Matrix2x2 rotationMatrix;
    public Matrix2x2 worldRotateMatrix;
    public Vector2 localX;
    public Vector2 localY;

    bool rotated;

    private void ApplayRotationToChild()
    {
      for (var child = this.firstChild; child != null; child = child.nextElement)
      {
        // Each child's world matrix is rebuilt as this element's world matrix times the child's
        // own rotation, and the same is then done for that child's children.
        child.worldRotateMatrix = worldRotateMatrix* child.rotationMatrix;
        child.localX = child.worldRotateMatrix.left;
        child.localY = child.worldRotateMatrix.up;
        child.ApplayRotationToChild();
      }
      firstChild = null;
    }

    //applyers
  
    public virtual Element SetSize(Vector2 v2NS)
    {

      // An unchanged size returns early without flagging the children. The client rect is rebuilt
      // from the current v2Position, so it reflects whichever position was set last.
      if (v2NS == v2Size) return this;
      v2Size = v2NS;
      bChildNeedRebuild = true;
      _clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y, SUnit.pixel);
      return this;
    }

    public virtual Element SetPosition(Vector2 nPos)
    {
      // nPos is relative to the parent. v2Position becomes absolute by adding the parent's
      // v2Position, while the already parented transform gets nPos. With the parent at (100,50)
      // and nPos (10,20), v2Position is (110,70) and localPosition is (10, 20, 0.1 * zIndex). The
      // parent has to be positioned first for the absolute value to be current.
      if (parentNode != null)
      {
        var bPos = parentNode.v2Position;
        v2Position = nPos + bPos;
      }
      else
      {
        v2Position = nPos;
      }
      // A transform failure is logged as a warning, and the layout values below are still updated.
      try
      {
        goTransform.localPosition = new Vector3(nPos.x, nPos.y, _zIndex * 0.1f); 
      }catch (Exception ex)
      {
        Develop.DevTools.Report("GUI SetPosition Exception " + ex.Message, "Stack:"+ ex.Message, Develop.ReportLevel.warning);
      }
      bChildNeedRebuild = true;
      _clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y, SUnit.pixel);
      return this;
    }



    /// <summary>
    /// Update in frame action
    /// </summary>
    /// 

    Animation animation;



    public virtual void Update()
    {

      // Advances only the head of the animation queue by the frame time. When the head completes,
      // the next animation is initialised but is first advanced on the following frame. Children
      // are updated after their parent, depth-first.
      if (animation != null)
      {
        animation.Update(UnityEngine.Time.deltaTime);
        if (animation.complited)
        {
          animation = animation.next;
          if (animation != null) animation.Init(this);
        }
      }


      for (Element pEl = firstChild; pEl != null; pEl = pEl.nextElement)
      {
        pEl.Update();
      }
    }

    internal int fingerHoverState;
    /// <summary>
    /// Remove object from gui
    /// </summary>
    public bool removed;
    public virtual void Remove()
    {
      // Calling Remove twice throws. Children are removed before this element releases its pooled
      // object. The material goes back to the pool unless it is marked shared, the pooled object
      // goes back (or is destroyed if it is a prefab), and the id is unregistered. Finally the
      // element is unlinked from its siblings and the parent is flagged for a rebuild.
      if (removed) throw(new Exception("tring remove already removed object"))  ;
      removed = true;
      // attr is cleared and dropped first, so attribute and tab-group lookups on this element fail
      // from this point on.
      if (attr != null) attr.Clear();
      attr = null;
      var child = firstChild;
      while (child != null)
      {
        // child.Remove unlinks the child from this list, so the next sibling has to be read before
        // the call.
        var next = child.nextElement;
        child.Remove();
        child = next;
      }
      firstChild = null;
      if (material != null && !materialIsShared)
        ReleaseMaterial(material);
      if (cashedObject != null)
        ReleaseObject(cashedObject);
      if (id != null) this.owner.RemoveId(id);

      if (parentNode != null)
      {
        parentNode.bNeedRebuild = true;
        if (previousElement != null)
        {
          previousElement.nextElement = nextElement;
          if (nextElement != null) nextElement.previousElement = previousElement;
        }
        else
        {
          parentNode.firstChild = nextElement;
          if (nextElement != null) nextElement.previousElement = null;
        }
        parentNode = null;
        previousElement = null;
        nextElement = null;
      }
    }

    public virtual Element Empty() {
      // Removes and releases every child while this element stays attached and usable. Each child
      // unlinks itself, which is why next is captured before the call.
      var child = firstChild;
      while(child != null) {
        var next = child.nextElement;
        child.Remove();
        child = next;
      }
      firstChild = null;
      return this;
    }

    public virtual void Crop(StyleRect crop) { }

    public Element DesableCroping(bool disable = true) {
      // The flag is always stored. The _Crop write happens only when the pooled object has a mesh
      // renderer, and it then uses the element's material.
      desableCroping = disable;
      if ((cashedObject.mask & CashedObjectContent.meshRenderer) != 0)
        material.SetVector("_Crop", new Vector4(1, 1, 6000, 3000));
      return this;
    }
    //focus
    protected bool desableCroping;
    private int GetMaxChildTabIndex() {
      // Walks the group's tab list and returns the largest index, or 0 for an empty list, so the
      // first auto-numbered element gets 1. Throws when the element has no _tabRoot key at all.
      if (!attr.ContainsKey("_tabRoot"))throw (new Exception("Element havent tab group"));
      var head = attr["_tabRoot"] as TabQueue;
      var max = 0;
      Debug.Log("Пытаемся посчитать максимум");
      while(head != null) {
        if(head.index > max) {
          max = head.index;
        }
        head = head.next;
      }
      return max;
    }

    private void IndertIntoTabGroup(Element target) {
      // Keeps the tab list sorted by ascending index as a doubly linked list. A new node goes
      // before the first node with a strictly larger index, so equal indices keep insertion order:
      // inserting 3 into 1,3,5 gives 1,3,3',5. An index smaller than the head's becomes the new
      // _tabRoot. An empty list (key present, value null) makes the new node both root and
      // current.
      if (!(target is IFocusElement)) throw (new Exception("Объект не реализует IFocusElement"));
      if (!attr.ContainsKey("_tabRoot")) throw (new Exception("Element havent tab group"));
      var head = attr["_tabRoot"] as TabQueue;
      // The target must already carry an int _tabIndex attribute; a missing key or a value of
      // another type throws.
      var targetIndex = (int)target.attr["_tabIndex"];
      if (head == null) {
        head = new TabQueue(targetIndex, target);
        attr["_tabRoot"] = head;
        attr["_tabCurrent"] = head;
      } else {
        var newElementQueue = new TabQueue(targetIndex, target);
        if (head.index > targetIndex) {
          newElementQueue.next = head;
          head.pred = newElementQueue;
          attr["_tabRoot"] = newElementQueue;
        } else {
          while (head != null) {
            if (head.index > newElementQueue.index) {
              newElementQueue.next = head;
              newElementQueue.pred = head.pred;
              head.pred = newElementQueue;
              // pred cannot be null here because the smaller-than-head case was handled above, so
              // the node is always spliced in between two existing nodes.
              newElementQueue.pred.next = newElementQueue;
              break;
            } else {
              if (head.next == null) {
                head.next = newElementQueue;
                newElementQueue.pred = head;
                break;
              } else {
                head = head.next;
              }
            }
          }
        }
      }
    }

      public void FocusOnNextTabElement() {
      // Moves the group's _tabCurrent pointer, not this element's place in the list. With tab
      // indices 1,2,3 and current 3, focus wraps to 1; with no current node, focus also goes to
      // the root. The nearest ancestor with a _tabGroup key is used, and the owner receives the
      // new focus.
      if (!(this is IFocusElement)) throw (new Exception("Текущий Объект не реализует IFocusElement"));
      var tabGroup = this.GetParent((Element sender) => { return sender.attr.ContainsKey("_tabGroup"); });
      if (tabGroup == null) throw (new Exception("Элемент не имеет предка с _tabGroup"));
      var tabRoot = tabGroup.attr["_tabRoot"] as TabQueue;
      var tabCurrent = tabGroup.attr["_tabCurrent"] as TabQueue;
      if (tabCurrent == null || tabCurrent.next == null) {
        if (tabRoot == null) throw new Exception("Невозмрожно применить изменение фокуса так как нет корневого элемента");
        tabCurrent = tabRoot;
        tabGroup.attr["_tabCurrent"] = tabCurrent;
        owner.SetFocus(tabCurrent.elem as IFocusElement);
      } else {
        tabCurrent = tabCurrent.next;
        tabGroup.attr["_tabCurrent"] = tabCurrent;
        owner.SetFocus(tabCurrent.elem as IFocusElement);
      }
    }
    
    /// <summary>
    /// Node of the sorted tab list: next/pred links, the tab index the element was inserted with,
    /// and the element to focus.
    /// </summary>
    public class TabQueue {
      public TabQueue next;
      public TabQueue pred;
      public int index;
      public Element elem;
      public TabQueue(int index, Element elem) {
        this.index = index;
        this.elem = elem;
      }
    }


    //Snapshot

    public virtual RenderTexture GetSnapshot(RenderTexture targetTexture, bool recurcivity = false, int border = 0) {
      // Renders this element and its descendants into a texture through a temporary camera. The
      // camera is disabled, so it draws only on the explicit Render call below. Without a target,
      // a texture the size of the element is created. The orthographic projection covers exactly
      // the element's rectangle with bottom and top swapped, so y grows downward as it does in the
      // layout.
      if (targetTexture == null) targetTexture = new RenderTexture((int)v2Size.x, (int)v2Size.y, 0);
      var gameObject = new GameObject();
      var camera = gameObject.AddComponent<Camera>();
      camera.enabled = false;
      // DrowIntoTexture draws on layer 30, which this mask admits, while scene objects on other
      // layers stay out of the snapshot.
      camera.cullingMask = 1 << 30;
      camera.orthographic = true;
      camera.transparencySortMode = TransparencySortMode.Orthographic;
      camera.projectionMatrix = Matrix4x4.Ortho(v2Position.x,  v2Position.x + v2Size.x, v2Position.y + v2Size.y,v2Position.y, 100, -1000);

      Matrix4x4 camTrans = Matrix4x4.identity;
      camTrans.m03 = -.3f;
      camTrans.m13 = -.3f;

      camera.clearFlags = CameraClearFlags.SolidColor;
      camera.backgroundColor = new Color(0,0,0,0);
      camera.worldToCameraMatrix = camTrans;
      camera.targetTexture = targetTexture;
      // Graphics.DrawMesh only queues meshes for the given camera, so all queuing has to finish
      // before camera.Render() runs.
      DrowIntoTexture(this, camera);
      camera.Render();
      // The target is unhooked before the camera component is destroyed, and the texture is handed
      // back to the caller.
      camera.targetTexture = null;
      UnityEngine.Object.Destroy(camera);
      return targetTexture;
    }

    private static void DrowIntoTexture(Element target, Camera targetCamera) {
      // Each node is checked on its own. A node is drawn when it is actually visible and its
      // pooled object has a mesh renderer, using its current world transform and shared material.
      // Its children are visited whatever the node's own result was.
      if (target.realVisible && target.gameObject != null && (target.cashedObject.mask & CashedObjectContent.meshRenderer) != 0)
      {
        Graphics.DrawMesh(target.cashedObject.mesh, target.goTransform.position, target.goTransform.rotation, target.cashedObject.meshRenderer.sharedMaterial, 30, targetCamera);
      }
      var child = target.firstChild;
      while (child != null) {
        DrowIntoTexture(child, targetCamera);
        child = child.nextElement;
      }
    }

    //EventTest
    public enum PointTestType
    {
      rectangle,
      ellipsoid,
      horizotnalHexogon
    }

    PointTestType testPointType;

    public virtual bool TestPoint(Vector2 v2CursorPoint)
    {
     
      // Projects the cursor's offset from the element's corner onto the rotated axes, giving b
      // along localX and d along localY, and then tests by shape. Example: position (10,10), size
      // (100,50), no rotation and cursor (60,30) give b=50 and d=20, which is inside the
      // rectangle.
      var point = v2CursorPoint - v2Position;

      float b = Vector2.Dot(point, localX);
      float d = Vector2.Dot(point, localY);

      switch (testPointType)
      {
        case PointTestType.rectangle:
      
          if ( b< 0) return false;
          if ( d < 0) return false;
          if ( b> v2Size.x) return false;
          if ( d > v2Size.y) return false;
          return true;

        case PointTestType.ellipsoid:
          // Maps the box to [-1,1] on each axis and checks against the unit circle. With b=50 and
          // d=20 in a 100x50 box, sa=0 and sb=-0.2, so the sum is 0.04 and the point is inside.
          float sa = (b/ v2Size.x - .5f) * 2f;
          float sb = (d / v2Size.y - .5f) * 2f;
          return sa * sa + sb * sb <= 1;

        case PointTestType.horizotnalHexogon:
          if (b < 0) return false;
          if (d < 0) return false;
          if (b > v2Size.x) return false;
          if (d > v2Size.y) return false;
          // alng is the distance from mid-height scaled to half, in pixels: zero at mid-height and
          // a quarter of the height at the top and bottom edges. b must lie in [alng, width -
          // alng], which cuts triangular corners on both sides. With height 50 and d=20, alng is
          // 2.5, so b must lie between 2.5 and 97.5.
          float alng = (d / v2Size.y - .5f) * .5f * v2Size.y;
          if (alng < 0) alng = -alng;
          if (b < alng) return false;
          if (b > v2Size.x - alng) return false;
          return true;
      }
      return false;
    }

    public Element SetTestPointType(PointTestType type)
    {
      testPointType = type; 
      return this;
    }

    public Element AddBehaviour<T>() where T : ElementBehaviour, new(){
      // There is one shared behaviour instance per type, created lazily by GetBehaviour, and each
      // call passes it this element. Any state kept on the instance is therefore shared by every
      // element that uses that behaviour type.
      var t = GetBehaviour<T>();
      t.AddToElement(this);
      return this;
    }

    public Element AddBehaviour<T>(object param) where T : ElementBehaviour, new() {
      var t = GetBehaviour<T>();
      t.AddToElement(this, param);
      return this;
    }

    public Element AddBehaviour<T>(Action action) where T : ElementBehaviour, new() {
      var t = GetBehaviour<T>();
      t.AddToElement(this, action);
      return this;
    }

    public Element AddBehaviour<T>(Action action, object param) where T : ElementBehaviour, new() {
      var t = GetBehaviour<T>();
      t.AddToElement(this, action, param);
      return this;
    }

    public Element RemoveBehaviour<T>() where T : ElementBehaviour, new() {
      // Creates the shared instance if none exists yet, then asks it to detach this element.
      var t = GetBehaviour<T>();
      t.RemoveFromElement(this);
      return this;
    }

    /// <summary>
    /// Created on the first GetBehaviour call; it holds one instance per behaviour type for all
    /// elements.
    /// </summary>
    static Dictionary<Type, ElementBehaviour> behaviourDictionary;
    static ElementBehaviour GetBehaviour<T>()where T:ElementBehaviour,new() {
      if(behaviourDictionary == null) {
        behaviourDictionary = new Dictionary<Type, ElementBehaviour>(50);
      }
      if(behaviourDictionary.ContainsKey(typeof(T))) {
        return behaviourDictionary[typeof(T)];
      } else {
        var b = new T();
        behaviourDictionary[typeof(T)] = b;
        return b;
      }
    }

    public Element StopAnimation(bool forcedFinish = false) {
      // With forcedFinish, each queued animation is advanced by a large step, and each following
      // one is initialised before it is advanced, so every entry reaches its end in queue order.
      // Without it, the queue is simply dropped in its current state.
      if (forcedFinish) {
        var anim = animation;
        while (anim != null) {
          anim.Update(99); //принудительно доводим все анимации до конца
          anim = anim.next;
          if (anim != null) anim.Init(this);
        }
      }
      animation = null;
      return this;
    }

    public Element Animate(float delay) {
      return Animate(new Animation(delay, new Animations.Delay()));
    }

    public Element Animate(float duration, params KeyFrame[] keys) {
      return Animate(new Animation(duration, keys));
    }

    public Element Animate(float duration, AnimationCurve curve, params KeyFrame[] keys) {
      return Animate(new Animation(duration, curve, null, keys));
    }

    public Element Animate(float duration, Action callback, params KeyFrame[] keys)
    {
      return Animate(new Animation(duration, null, callback, keys));
    }

    public Element Animate(float duration, AnimationCurve curve, Action callback, params KeyFrame[] keys)
    {
      return Animate(new Animation(duration, curve, callback, keys));
    }

    public Element Animate(Animation animation)
    {
      // Only the head of the queue is initialised immediately. An appended animation waits until
      // Update or StopAnimation reaches it, so its Init runs against the element's state at that
      // later moment. Appending walks the whole chain to find its tail.
      if (this.animation == null)
      {
        this.animation = animation;
        animation.Init(this);
      }
      else
      {
        var preNext = this.animation;
        while (preNext.next != null) preNext = preNext.next;
        preNext.next = animation;
      }
      return this;
    }



    /// <summary>
    /// Event action
    /// </summary>
    /// 
    #region Events

    //Имитаторы

    public event EventHandler onTap;
    /// <summary>
    /// Registration methods return this for chaining, and the matching _Remove methods unsubscribe
    /// the same delegate instance.
    /// </summary>
    public Element OnTap(EventHandler handler) {
      this.onTap += handler;
      return this;
    }

    public Element OnTap_Remove(EventHandler handler) {
      onTap -= handler;
      return this;
    }

    public Element Tap_Emul(FingerTouchState finger) {
      // Builds an event and sends it straight to this element's handlers through Event, without
      // hit testing and without reaching any other element.
      Event evt = new Event();
      evt.eventType = EventType.tap;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }


    private event EventHandler onFigerDown;
    public Element OnFingerDown(EventHandler handler) {
      onFigerDown += handler;
      return this;
    }

    public Element OnFingerDown_Remove(EventHandler handler) {
      onFigerDown -= handler;
      return this;
    }

    public Element FingerDown_Emul(FingerTouchState finger) {
      Event evt = new Event();
      evt.eventType = EventType.fingerDown;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }


    private event EventHandler onFigerUp;
    public Element OnFingerUp(EventHandler handler) {
      onFigerUp += handler;
      return this;
    }

    public Element OnFingerUp_Remove(EventHandler handler) {
      onFigerUp -= handler;
      return this;
    }

    public Element FingerUp_Emul(FingerTouchState finger) {
      Event evt = new Event();
      evt.eventType = EventType.fingerUp;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }


    private event EventHandler onFigerOver;
    public Element OnFingerOver(EventHandler handler) {
      onFigerOver += handler;
      return this;
    }

    public Element OnFingerOver_Remove(EventHandler handler) {
      onFigerOver -= handler;
      return this;
    }

    public Element FingerOver_Emul(FingerTouchState finger) {
      Event evt = new Event();
      evt.eventType = EventType.fingerOver;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }


    private event EventHandler onFigerOut;
    public Element OnFingerOut(EventHandler handler) {
      onFigerOut += handler;
      return this;
    }

    public Element OnFingerOut_Remove(EventHandler handler) {
      onFigerOut -= handler;
      return this;
    }

    public Element FingerOut_Emul(FingerTouchState finger) {
      Event evt = new Event();
      evt.eventType = EventType.fingerOut;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }


    private event EventHandler onFigerMove;
    public Element OnFingerMove(EventHandler handler) {
      onFigerMove += handler;
      return this;
    }

    public Element OnFingerMove_Remove(EventHandler handler) {
      onFigerMove -= handler;
      return this;
    }

    public Element FingerMove_Emul(int finger =0) {
      // The move, drag and hover emulations pass a finger number rather than a FingerTouchState,
      // so handlers of those types find an int in addParams.
      Event evt = new Event();
      evt.eventType = EventType.fingerMove;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }


    private event EventHandler onFigerDrag;
    public Element OnFingerDrag(EventHandler handler) {
      onFigerDrag += handler;
      return this;
    }

    public Element OnFingerDrag_Remove(EventHandler handler) {
      onFigerDrag -= handler;
      return this;
    }

    public Element FingerDrag_Emul(int finger = 0) {
      // Raises fingerDragStart, which Event routes to the onFingerDrag handlers.
      Event evt = new Event();
      evt.eventType = EventType.fingerDragStart;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }


    private event EventHandler onFigerHover;
    public Element OnFingerHover(EventHandler handler) {
      onFigerHover += handler;
      return this;
    }

    public Element OnFingerHover_Remove(EventHandler handler) {
      onFigerHover -= handler;
      return this;
    }

    public Element FingerHover_Emul(int finger = 0) {
      Event evt = new Event();
      evt.eventType = EventType.fingerHover;
      evt.addParams = finger;
      this.Event(evt);
      return this;
    }

    
    private event EventHandler onRebuild;
    public Element OnRebuild(EventHandler handler) {
      onRebuild += handler;
      return this;
    }
    public Element OnRebuild_Remove(EventHandler handler) {
      onRebuild -= handler;
      return this;
    }
    public Element Rebuild_Emul(int button = 0) {
      Event evt = new Event();
      evt.eventType = EventType.rebuild;
      // The button argument is carried in addParams for the onRebuild handlers.
      evt.addParams = button;
      this.Event(evt);
      return this;
    }

    public virtual void Event(Event evnt) {
      // Dispatches by type to the matching handler list, with this element as the sender. A listed
      // type with no handlers is ignored, and a type missing from the switch throws.
      switch (evnt.eventType) {
        case EventType.tap: if (onTap != null) onTap(this, evnt); break;
        case EventType.fingerDown: if (onFigerDown != null) onFigerDown(this, evnt); break;
        case EventType.fingerUp: if (onFigerUp != null) onFigerUp(this, evnt); break;
        case EventType.fingerHover: if (onFigerHover != null) onFigerHover(this, evnt); break;
        case EventType.fingerMove: if (onFigerMove != null) onFigerMove(this, evnt); break;
        case EventType.fingerOver: if (onFigerOver != null) onFigerOver(this, evnt); break;
        case EventType.fingerOut: if (onFigerOut != null) onFigerOut(this, evnt); break;
        case EventType.fingerDragStart: if (onFigerDrag != null) onFigerDrag(this, evnt); break;
        case EventType.rebuild: if (onRebuild != null) onRebuild(this, evnt); break;
        default: throw new Exception("Element " + this.ToString() + " not support event " + evnt.eventType);
      }
    }

    protected static void BlockPropagation(Element elem, Event evnt) {
      evnt.StopPropagation();
    }
    #endregion


    /// <summary>
    /// Change execute order
    /// </summary>
    /// 
    protected int _renderQueue;

    public int renderQueue
    {
      // The getter reads this element's material and so needs one. The setter writes the value to
      // this element's material when there is one and then recursively to every descendant,
      // skipping those without a material. ReleaseMaterial resets the queue when a material goes
      // back to the pool.
      get
      {
        return material.renderQueue;
      }
      set
      {
        if (this.material != null) this.material.renderQueue = value;
        var child = firstChild;
        while(child != null) {
          child.renderQueue = value;
          child = child.nextElement;
        }
      }
    }

    /// <summary>
    /// 3d repl
    /// </summary> 
    /// 

    protected Quaternion _rotation;
    protected Vector3 _position;

    public Quaternion rotation
    {
      set
      {
        // Only 3d elements accept the value; 2D elements log a warning and keep their old
        // rotation. Append and SetNext assign the value to itself to reapply it to the transform
        // after re-parenting.
        if (!_is3d)
        {
          Console.Warrning("Попытка позиционировать 2D GUI");
          return;
        }
        _rotation = value;
        goTransform.localRotation = value;
        bNeedRebuild = true;
      }
      get
      {
        return _rotation;
      }
    }

    public Vector3 worldPosition
    {
      set
      {
        // Written as localPosition, so it is relative to the parent's transform. The gameObject
        // check uses Unity's overloaded bool conversion, which is false for a destroyed object.
        if (!_is3d)
        {
          Console.Warrning("Попытка позиционировать 2D GUI");
          return;
        }
        _position = value;
        if (gameObject)
        {
          goTransform.localPosition = _position;
        }
        else
        {
          Debug.LogWarning("try positioning deleted element");
        }
      }
      get
      {
        return _position;
      }
    }

    public virtual Element SetWorldPosition(Vector3 npos)
    {
      this.worldPosition = npos;
      return this;
    }

    public virtual Element SeRotation(Quaternion rot)
    {
      this.rotation = rot;
      return this;
    }

    //uber

    //applyers
    protected Color _color;
    /// <summary>
    /// Shader vector shared by saturation (x) and SetAlphaSmoothStep (y, z). Each setter uploads
    /// the whole vector, so all of its parts go to the shader together.
    /// </summary>
    protected Vector4 correctionData = new Vector4();
    protected Vector2 _perspectiveCenter = new Vector2(0, 0);
    protected Vector4 _matrixMeshModif = new Vector4(0, 0, 0, 0);
    protected Vector4 _textureOffset = new Vector4(0f, 0f, 1f, 1f);
    internal Vector2 _scale = new Vector2(1f, 1f);


    //render modifers
    #region renderModifers

    public Element RenderMode_Reset() {
      // Sets every render group back to its default mode and the UV offset/scale to no offset and
      // unit scale. It does nothing when there is no material, in which case textureOffsetScale is
      // left untouched as well.
      if (material == null) return this;
      Render_Correction(RMode_Correction.disabled);
      Render_Tint(RMode_TintColor.multiplay);
      Render_VertexProcessing(RMode_VetrexProcess.disabled);
      Render_Mask(RMode_Mask.dissable);
      Render_Blending(RMode_Blending.normal);
      Render_MeshColor(RMode_MeshColor.disabled);
      textureOffsetScale = new Vector4(0f, 0f, 1f, 1f);
      return this;
    }

    protected virtual void Render_Blending(RMode_Blending blending) {
      // Writes the source and destination blend factors the shader reads; an unlisted mode leaves
      // them unchanged.
      if (material == null) return;
      switch (blending) {
        case RMode_Blending.normal: {
            material.SetFloat("_MySrcMode", 5f); material.SetFloat("_MyDstMode", 10f); break;
          }

        case RMode_Blending.additive: {
            material.SetFloat("_MySrcMode", 1f); material.SetFloat("_MyDstMode", 1f); break;
          }

      }
    }

    public Element Render_Correction(RMode_Correction mode) {
      if (material == null) return this;
      // Each mode sets both keywords, so at most one correction is active at a time.
      switch (mode) {
        case RMode_Correction.disabled: {
            material.DisableKeyword("SGUI_CORRECTION_SATURATION"); material.DisableKeyword("SGUI_CORRECTION_ALPHA_CLIP"); break;
          }

        case RMode_Correction.saturation: {
            material.EnableKeyword("SGUI_CORRECTION_SATURATION"); material.DisableKeyword("SGUI_CORRECTION_ALPHA_CLIP"); break;
          }

        case RMode_Correction.alphaSmoothStep: {
            material.DisableKeyword("SGUI_CORRECTION_SATURATION"); material.EnableKeyword("SGUI_CORRECTION_ALPHA_CLIP"); break;
          }

      }
      return this;
    }

    public Element Render_MeshColor(RMode_MeshColor mode) {
      if (material == null) return this;
      switch (mode) {
        case RMode_MeshColor.multiplay: { material.EnableKeyword("SGUI_MESH_COLOR_MULTIPLAY"); break; }
        case RMode_MeshColor.disabled: { material.DisableKeyword("SGUI_MESH_COLOR_MULTIPLAY"); break; }
      }
      return this;
    }

    public Element Render_VertexProcessing(RMode_VetrexProcess mode) {
      if (material == null) return this;
      // perspectiveMatrix and morphMatrix exclude each other, and disabled turns both keywords
      // off.
      switch (mode) {
        case RMode_VetrexProcess.perspectiveMatrix: {
            material.DisableKeyword("SGUI_VETREX_PROCESS_MATRIX"); material.EnableKeyword("SGUI_VETREX_PROCESS_PERSPECTIVE"); break;
          }

        case RMode_VetrexProcess.morphMatrix: {
            material.EnableKeyword("SGUI_VETREX_PROCESS_MATRIX"); material.DisableKeyword("SGUI_VETREX_PROCESS_PERSPECTIVE"); break;
          }
        case RMode_VetrexProcess.disabled: {
            material.DisableKeyword("SGUI_VETREX_PROCESS_MATRIX"); material.DisableKeyword("SGUI_VETREX_PROCESS_PERSPECTIVE"); break;
          }
      }
      return this;
    }

    public Element Render_Tint(RMode_TintColor mode) {
      if (material == null) return this;
      // Keeps exactly one of the two tint keywords enabled.
      switch (mode) {
        case RMode_TintColor.multiplay: {
            material.EnableKeyword("SGUI_TINT_MULTIPLAY"); material.DisableKeyword("SGUI_TINT_OVERLAY");
            break;
          }

        case RMode_TintColor.overlay: {
            material.EnableKeyword("SGUI_TINT_OVERLAY"); material.DisableKeyword("SGUI_TINT_MULTIPLAY"); break;
          }

      }
      return this;
    }

    public Element Render_Mask(RMode_Mask mode) {
      if (material == null) return this;
      // The stencil and motion masks exclude each other. SetStencilTexture and SetMotionTexture
      // both write the same _Mask texture, so whichever was set last is used by the active mode.
      switch (mode) {
        case RMode_Mask.dissable: {
            material.DisableKeyword("SGUI_MASK_STENCIL"); material.DisableKeyword("SGUI_MASK_MOTION"); break;
          }

        case RMode_Mask.stensil: {
            material.EnableKeyword("SGUI_MASK_STENCIL"); material.DisableKeyword("SGUI_MASK_MOTION"); break;
          }

        case RMode_Mask.motion: {
            material.DisableKeyword("SGUI_MASK_STENCIL"); material.EnableKeyword("SGUI_MASK_MOTION"); break;
          }

      }
      return this;
    }

    public virtual Color color {
      // The value is kept in _color even without a material, and FadeIn, FadeOut and FadeRemove
      // read it to build their start and end colors.
      set {
        _color = value;
        if (material != null) material.SetColor("_Color", value);
      }
      get {
        return _color;
      }
    }

    public Element SetColor(Color color) {
      this.color = color;
      return this;
    }


    public float saturation {
      set {
        correctionData.x = value;
        if (material != null) {
          material.SetVector("_CorrectionData", correctionData);
          var data = material.GetVector("_CorrectionData");
        }
      }
      get {
        return correctionData.x;
      }
    }

    public Vector4 matrixMeshModif {
      set {
        _matrixMeshModif = value;
        if (material != null) {
          material.SetVector("_MeshModifMatrix", value);
        }
      }
      get {
        return _matrixMeshModif;
      }
    }
    public Vector2 perspectiveCenter {
      set {
        _perspectiveCenter = value;
        if (material != null) {
          material.SetVector("_MeshModifPetcpectiveCenter", value);
        }
      }
      get {
        return _perspectiveCenter;
      }
    }


    public Element SetMatrixMeshModif(Vector4 matrix) {
      _matrixMeshModif = matrix;
      if (material != null) {
        material.SetVector("_MeshModifMatrix", matrix);
      }
      return this;
    }

    public Element PrepareToPerspective() {
      // Switches this element and every descendant to the perspective vertex path with the neutral
      // matrix (1,1,0,0). That is the same value SetPerspectiveRotation produces for zero angles
      // and a scale of 1.
      Render_VertexProcessing(RMode_VetrexProcess.perspectiveMatrix);
      SetMatrixMeshModif(new Vector4(1, 1, 0, 0));
      var child = firstChild;
      while (child != null) {
        child.PrepareToPerspective();
        child = child.nextElement;
      }
      return this;
    }

    public Element RemoveParspective() {
      // Only turns the keyword off throughout the subtree. The stored matrix and centre stay
      // cached on each element.
      Render_VertexProcessing(RMode_VetrexProcess.disabled);
      var child = firstChild;
      while (child != null) {
        child.RemoveParspective();
        child = child.nextElement;
      }
      return this;
    }

    public Element SetPerspectiveMatrix(Vector2 center, Vector4 matrix) {
      // Applies the same centre and matrix to the whole subtree, so children share the parent's
      // pivot rather than having their own.
      _perspectiveCenter = center;
      _matrixMeshModif = matrix;
      if (material != null) {
        material.SetVector("_MeshModifPetcpectiveCenter", center);
        material.SetVector("_MeshModifMatrix", matrix);
      }
      var child = firstChild;
      while (child != null) {
        child.SetPerspectiveMatrix(center, matrix);
        child = child.nextElement;
      }
      return this;
    }

    public Element SetAlphaSmoothStep(float min = -1f, float max = -1f) {
      // Writes min and max into the y and z of correctionData and uploads the whole vector, with
      // saturation in x.
      correctionData.y = min;
      correctionData.z = max;
      material.SetVector("_CorrectionData", correctionData);
      return this;
    }

    public Element SetPerspectiveRotation(PerspectiveParams param) {
      // Angles are in radians, as used by Mathf.Cos and Mathf.Sin. The matrix x and y are the
      // cosines of angle.y and angle.x times scale, and z and w are the sines of angle.x and
      // angle.y times zFactor. Angles (0,0) with scale 1 give (1,1,0,0); an angle.y of pi/2 gives
      // x close to 0 and w equal to zFactor.
      Vector4 mat;
      mat = new Vector4();
      mat.x = Mathf.Cos(param.angle.y) * param.scale;
      mat.y = Mathf.Cos(param.angle.x) * param.scale;
      mat.z = Mathf.Sin(param.angle.x) * param.zFactor;
      mat.w = Mathf.Sin(param.angle.y) * param.zFactor;
      this.SetPerspectiveMatrix(param.pivot, mat);
      return this;
    }

    public Element SetMotionTexture(Texture texture) {
      this.material.SetTexture("_Mask", texture);
      return this;
    }

    public Element SetMotionOffset(Vector2 offset) {
      this.material.SetVector("_mask_FlowOffset", new Vector4(offset.x, offset.y, 0, 0));
      return this;
    }

    public Element SetStencilTexture(Texture texture) {
      this.material.SetTexture("_Mask", texture);
      return this;
    }

    public Element SetStencilProjection(Vector4 project) {
      this.material.SetVector("_mask_Projection", project);
      return this;
    }

    public Element SetStencilSegments(Vector4 uv) {
      this.material.SetVector("_stancil_UV", uv);
      return this;
    }

    public Element SetStencilSegments(StyleRect uv) {
      // Converts edges to an origin plus a size: left 0.25, top 0, right 0.75 and bottom 0.5
      // become (0.25, 0, 0.5, 0.5).
      this.material.SetVector("_stancil_UV", new Vector4(uv.left,uv.top,uv.right-uv.left,uv.bottom-uv.top));
      return this;
    }

    public Element SetStencilFade(float downThreashold =0, float topThreashold =1) {
      // Only two components are given, so z and w of the vector are zero.
      this.material.SetVector("_stancil_Threashold", new Vector4(downThreashold,topThreashold));
      return this;
    }


    public Vector4 textureOffsetScale {
      get {
        return _textureOffset;
      }

      set {
        _textureOffset = value;
        if (material != null) {
          material.SetVector("_uvOffset", value);
        }
      }
    }
    #endregion

    //CSS

    public StyleRect pixelSizeCorrect {
      get {
        return _pixelSizeCorrect;
      }

      set {
        // Set by the pixel-correction style entry; changing it flags a rebuild.
        _pixelSizeCorrect = value;
        bNeedRebuild = true;
      }
    }

    public Vector2 scale{
      get {
        return _scale;
      }
      set
      {
        // Goes straight to the transform, and unlike most layout setters it does not flag a
        // rebuild.
        _scale = value;
        goTransform.localScale = new Vector3(value.x, value.y, 1f);
      }
    }

    //Горизонт
    protected ElementAlignH alighH;

    public ElementAlignH GetAlignH()
    {
      return alighH;
    }

    /// <summary>
    /// A single stored offset serves whichever horizontal edge alighH names. Setting left, right or
    /// center overwrites both the offset and the alignment, so only the last one set is kept. _top
    /// and alighV follow the same rule vertically.
    /// </summary>
    protected Unit _left;

    public Unit horizontalRaw
    {
      get
      {
        return _left;
      }
    }

    public Unit verticalRaw
    {
      get
      {
        return _top;
      }
    }

    public Unit left
    {
      get
      {
        // Returns the stored offset when the element is left-aligned. For right or center
        // alignment it derives the distance from the parent's client left edge to this element's
        // current left. Only screenHeight units are converted, by dividing the pixels by the
        // owner's screen height; any other type gets the raw pixel distance under the stored type.
        // These derived cases need a parent.
        switch (alighH)
        {
          case ElementAlignH.left:
            return _left;

          case ElementAlignH.right:
          case ElementAlignH.center:
            float d = v2Position.x - parentNode._clientRect.left;
            switch (_left.type)
            {
              case SUnit.screenHeight: d /= owner.screenHeight; break;
            }
            return new Unit(d, _left.type);
        }
        return new Unit(0, SUnit.invalid);
      }

      set
      {
        _left = value;
        bNeedRebuild = true;
        alighH = ElementAlignH.left;
      }
    }

    public string s_left
    {
      set
      {
        _left = Unit.Parse(value);
        bNeedRebuild = true;
        alighH = ElementAlignH.left;
      }
    }

    public Unit right
    {
      get
      {
        switch (alighH)
        {
          case ElementAlignH.right:
            return _left;

          case ElementAlignH.center:
            // Example: a parent client right of 300 with x 110 and width 40 gives 150. A
            // left-aligned element falls to the default and reports invalid.
            float d = parentNode._clientRect.right - v2Position.x - v2Size.x;
            switch (_left.type)
            {
              case SUnit.screenHeight: d /= owner.screenHeight; break;
            }
            return new Unit(d, _left.type);
          default:
            return new Unit(0, SUnit.invalid);
        }
      }

      set
      {
        _left = value;
        bNeedRebuild = true;
        alighH = ElementAlignH.right;
      }
    }

    public string s_right
    {
      set
      {
        _left = Unit.Parse(value);
        bNeedRebuild = true;
        alighH = ElementAlignH.right;
      }
    }

    public Unit center
    {
      get
      {
        switch (alighH)
        {
          case ElementAlignH.center:
            return _left;
          case ElementAlignH.right:
            // Distance from the parent's client centre to this element's centre: x 110 with width
            // 40 gives 130, and a parent spanning 100 to 300 gives 200, so the result is -70. A
            // left-aligned element reports invalid.
            float dh = v2Position.x + v2Size.x * 0.5f;
            float ph = (parentNode._clientRect.left + parentNode._clientRect.right)*0.5f;
            float c = dh-ph;
            switch (_left.type)
            {
              case SUnit.screenHeight: c /= owner.screenHeight; break;
            }
            return new Unit(c, _left.type);
          default:
            return new Unit(0, SUnit.invalid);
        }
      }

      set
      {
        _left = value;
        bNeedRebuild = true;
        alighH = ElementAlignH.center;
      }
    }

    public string s_center
    {
      set
      {
        _left = Unit.Parse(value);
        bNeedRebuild = true;
        alighH = ElementAlignH.center;
      }
    }

    //Вериткалы
    protected ElementAlignV alighV;

    public ElementAlignV GetAlignV()
    {
      return alighV;
    }

    protected Unit _top;

    public Unit top
    {
      get
      {
        switch (alighV)
        {
          case ElementAlignV.top:
            return _top;
          case ElementAlignV.bottom:
            float d = v2Position.y - parentNode._clientRect.top;
            switch (_top.type)
            {
              case SUnit.screenHeight: d /= owner.screenHeight; break;
            }
            return new Unit(d, _top.type);
          default:
            return new Unit(0, SUnit.invalid);
        }
      }

      set
      {
        _top = value;
        bNeedRebuild = true;
        alighV = ElementAlignV.top;
      }
    }

    public string s_top
    {
      set
      {
        _top = Unit.Parse(value);
        bNeedRebuild = true;
        alighV = ElementAlignV.top;
      }
    }

    public Unit bottom
    {
      get
      {
        switch (alighV)
        {
          case ElementAlignV.bottom:
            return _top;
          case ElementAlignV.top:
            // Example: a parent client bottom of 500 with y 300 and height 50 gives 150.
            float d = parentNode._clientRect.bottom - v2Position.y - v2Size.y;
            switch (_top.type)
            {
              case SUnit.screenHeight: d /= owner.screenHeight; break;
            }
            return new Unit(d, _top.type);
          default:
            return new Unit(0, SUnit.invalid);
        }
      }

      set
      {
        _top = value;
        bNeedRebuild = true;
        alighV = ElementAlignV.bottom;
      }
    }

    public string s_bottom
    {
      set
      {
        _top = Unit.Parse(value);
        bNeedRebuild = true;
        alighV = ElementAlignV.bottom;
      }
    }

    public Unit middle
    {
      get
      {
        // Nothing is derived for middle: it is reported only when middle was the value set.
        if (alighV == ElementAlignV.middle)
          return _top;
        return new Unit(0, SUnit.invalid);
      }

      set
      {
        _top = value;
        bNeedRebuild = true;
        alighV = ElementAlignV.middle;
      }
    }

    public string s_middle
    {
      set
      {
        _top = Unit.Parse(value);
        bNeedRebuild = true;
        alighV = ElementAlignV.middle;
      }
    }

    protected Unit _width;

    public Unit width
    {
      get
      {
        return _width;
      }

      set
      {
        _width = value;
        bNeedRebuild = true;
      }
    }
    public string s_width
    {
      set
      {
        _width = Unit.Parse(value);
        bNeedRebuild = true;
      }
    }

    protected Unit _height;

    public Unit height
    {
      get
      {
        return _height;
      }

      set
      {
        _height = value;
        bNeedRebuild = true;
      }
    }

    public string s_height
    {
      set
      {
        _height = Unit.Parse(value);
        bNeedRebuild = true;
      }
    }


    //стили
    public Element SetMaterial(Material newMat)
    {

      // Assigns through the Renderer component and leaves materialIsShared unchanged, so Remove
      // treats the new material the way it would have treated the previous one.
      if (material == newMat) return this;

      gameObject.GetComponent<Renderer>().sharedMaterial = material = newMat;
      return this;
    }

    public Element Style(string newStyle) { style = newStyle; return this; }
    public string style
    {
      set
      {
        // Parses semicolon-separated name:value pairs and applies each one in order through the
        // matching setter; names not in the switch are ignored. A single handler at the end
        // catches any error and logs it with the whole style string. Properties before the faulty
        // one therefore stay applied, and those after it are skipped.
        try
        {
          var styles = value.Split(';');
          string[] property = null;
          for (var i = 0; i < styles.Length; i++)
          {
            // Empty segments, such as the one after a trailing semicolon, are skipped. A segment
            // made only of spaces has no colon and ends parsing with a warning.
            if (styles[i].Length == 0) continue;
            int index = styles[i].IndexOf(':');
            if (index != -1)
            {
              // Only the first colon splits the segment, so a value may contain further colons.
              var param = styles[i].Substring(0, index).Trim();
              var val = styles[i].Substring(index + 1).Trim();
              switch (param)
              {
                case "width": this.s_width = val; break;
                case "height": this.s_height = val; break;
                case "left": this.s_left = val; break;
                case "center": this.s_center = val; break;
                case "right": this.s_right = val; break;
                case "top": this.s_top = val; break;
                case "middle": this.s_middle = val; break;
                case "bottom": this.s_bottom = val; break;

                // Only three literals are accepted: absolute, left (calculatedLeft) and top
                // (calculatedTop).
                case "position":
                  switch (val)
                  {
                    case "absolute": this.position = EPosition.absolute; break;
                    case "left": this.position = EPosition.calculatedLeft; break;
                    case "top": this.position = EPosition.calculatedTop; break;
                    default: throw (new Exception("invalid position literal/ Espected 'absolute', 'left' or 'top'"));
                  } break;
                case "blend": switch (val) {
                    case "additive": Render_Blending(RMode_Blending.additive); break;
                    case "normal": Render_Blending(RMode_Blending.normal); break;
                    default: throw (new Exception("invalid blending type: " + val));
                  } break;
                case "tint":
                  switch (val)
                  {
                    case "overlay": Render_Tint(RMode_TintColor.overlay); break;
                    case "multiplay": Render_Tint(RMode_TintColor.multiplay); break;
                    default: throw (new Exception("invalid tint type: " + val));
                  } break;
                case "color":
                  // Hex forms: #rrggbb and #rrggbbaa divide each pair by 255, so #ff8000 gives (1,
                  // 0.502, 0). #rgb and #rgba divide each digit by 15, so #f80 gives (1, 0.533,
                  // 0). Forms without alpha use Color's default alpha of 1, which replaces any
                  // earlier opacity. An empty value throws on val[0] and ends up in the outer
                  // handler.
                  if (val[0] == '#')
                  {
                    if (val.Length == 7)
                      color = new Color(
                        int.Parse(val.Substring(1, 2), System.Globalization.NumberStyles.HexNumber) / 255f,
                        int.Parse(val.Substring(3, 2), System.Globalization.NumberStyles.HexNumber) / 255f,
                        int.Parse(val.Substring(5, 2), System.Globalization.NumberStyles.HexNumber) / 255f
                      );
                    else if (val.Length == 9)
                      color = new Color(
                        int.Parse(val.Substring(1, 2), System.Globalization.NumberStyles.HexNumber) / 255f,
                        int.Parse(val.Substring(3, 2), System.Globalization.NumberStyles.HexNumber) / 255f,
                        int.Parse(val.Substring(5, 2), System.Globalization.NumberStyles.HexNumber) / 255f,
                        int.Parse(val.Substring(7, 2), System.Globalization.NumberStyles.HexNumber) / 255f
                      );
                    else if (val.Length == 4)
                      color = new Color(
                        int.Parse(val[1].ToString(), System.Globalization.NumberStyles.HexNumber) / (float)15,
                        int.Parse(val[2].ToString(), System.Globalization.NumberStyles.HexNumber) / (float)15,
                        int.Parse(val[3].ToString(), System.Globalization.NumberStyles.HexNumber) / (float)15
                      );
                    else if (val.Length == 5)
                      color = new Color(
                        int.Parse(val[1].ToString(), System.Globalization.NumberStyles.HexNumber) / (float)15,
                        int.Parse(val[2].ToString(), System.Globalization.NumberStyles.HexNumber) / (float)15,
                        int.Parse(val[3].ToString(), System.Globalization.NumberStyles.HexNumber) / (float)15,
                        int.Parse(val[4].ToString(), System.Globalization.NumberStyles.HexNumber) / (float)15
                      );
                    else
                      throw (new Exception("invalid color hex " + val + "(" + val.Length + ")"));
                  }
                  else if (val[0] == 'b')
                  {
                    // Prefix b takes byte components from 0 to 255, as in b255,128,0; prefix f
                    // takes invariant-culture floats, as in f1,0.5,0. A count other than 3 or 4
                    // leaves the color unchanged, and any parse error is rethrown as a format
                    // error.
                    try
                    {
                      property = val.Substring(1).Split(',');
                      if (property.Length == 3)
                        color = new Color(
                          Byte.Parse(property[0]) / 255f,
                          Byte.Parse(property[1]) / 255f,
                          Byte.Parse(property[2]) / 255f
                        );
                      if (property.Length == 4)
                        color = new Color(
                          Byte.Parse(property[0]) / 255f,
                          Byte.Parse(property[1]) / 255f,
                          Byte.Parse(property[2]) / 255f,
                          Byte.Parse(property[3]) / 255f
                        );
                    }
                    catch
                    {
                      throw (new Exception("invalid color format:" + val));
                    }
                  }
                  else if (val[0] == 'f')
                  {
                    try
                    {
                      property = val.Substring(1).Split(',');
                      if (property.Length == 3)
                        color = new Color(
                          float.Parse(property[0], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[1], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[2], System.Globalization.CultureInfo.InvariantCulture)
                        );
                      if (property.Length == 4)
                        color = new Color(
                          float.Parse(property[0], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[1], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[2], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[3], System.Globalization.CultureInfo.InvariantCulture)
                        );
                    }
                    catch
                    {
                      throw (new Exception("invalid color format:" + val));
                    }
                  }
                  else
                  {
                    throw (new Exception("invalid color" + val));
                  }
                  break;

                case "cursor":
                  try
                  {
                    // Enum.Parse is case-sensitive here. On failure the cursor is set to arrow
                    // before the exception stops parsing.
                    this.cursor = (CursorType)Enum.Parse(typeof(CursorType), val);
                  }
                  catch
                  {
                    this.cursor = CursorType.arrow;
                    throw (new Exception("invalid cursor:" + val));
                  }
                  break;

                case "z-index":
                  this.zIndex = int.Parse(val); break;

                case "saturation":
                  this.saturation=float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);break;
                case "opacity":
                  // Keeps RGB and replaces only the alpha, so in the same style string it must
                  // come after any color entry to take effect.
                  var newc = this.color;
                  newc.a = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
                  this.color = newc;break;

                case "scale":
                  // One value scales both axes and two set x and y separately; any other count
                  // changes nothing.
                  property = val.Split(',');
                  switch (property.Length)
                  {
                    case 1:
                      var s = float.Parse(property[0], System.Globalization.CultureInfo.InvariantCulture);
                      scale = new Vector2(s,s);break;
                    case 2:
                      var sx = float.Parse(property[0], System.Globalization.CultureInfo.InvariantCulture);
                      var sy = float.Parse(property[1], System.Globalization.CultureInfo.InvariantCulture);
                      scale = new Vector2(sx, sy);break;

                  }

                  break;

                case "pixel-correction":
                  try
                  {
                    // A #sh marker switches the unit to screen height, and only the text before
                    // the marker is parsed. Counts follow CSS: one value for all sides, two as
                    // vertical then horizontal, four as top, right, bottom, left. StyleRect takes
                    // left, top, right, bottom, so 1,2,3,4 becomes (4,1,2,3) and 5,8 becomes
                    // (8,5,8,5).
                    var unit = SUnit.pixel;
                    int ind;
                    if ((ind = val.IndexOf("#sh")) != -1)
                    {
                      property = val.Substring(0, ind).Split(',');
                      unit = SUnit.screenHeight;
                    }
                    else
                    {
                      property = val.Split(',');
                    }
                    switch (property.Length)
                    {
                      case 1:
                        var all = float.Parse(property[0], System.Globalization.CultureInfo.InvariantCulture);
                        this.pixelSizeCorrect = new StyleRect(all, all, all, all, unit);break;
                      case 2:
                        var v = float.Parse(property[0], System.Globalization.CultureInfo.InvariantCulture);
                        var h = float.Parse(property[1], System.Globalization.CultureInfo.InvariantCulture);
                        this.pixelSizeCorrect = new StyleRect(h, v, h, v, unit);break;
                      case 4:
                        this.pixelSizeCorrect = new StyleRect(
                          float.Parse(property[3], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[0], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[1], System.Globalization.CultureInfo.InvariantCulture),
                          float.Parse(property[2], System.Globalization.CultureInfo.InvariantCulture),
                        unit);break;
                      default: throw(new Exception("invalid params"));
                    }
                  }
                  catch
                  {
                    throw (new Exception("invalid count params for pixel-correction:" + val));
                  }
                  break;
              }

            }
            else
            {
              throw (new Exception("invalie property " + styles[i]));
            }
          }
        }
        catch (Exception ex)
        {
          Console.Warrning("ошибка разбора стиля: " + ex.Message + ". " + value);
        }
      }
    }

    public Element this[string path] { get { return GetChild(path); } }
public Element GetChild(string path) {
      // Resolves a slash-separated name path one level at a time. At each level it takes the first
      // child whose name equals the segment and descends into it, without trying later siblings of
      // the same name. panel/ok finds the first child named panel and then its first child named
      // ok; the result is null when any segment has no match.
      string[] arr = path.Split('/');
      int ind = 0;
      Element Tgit = this;
      string name = arr[ind];
        while (Tgit != null) {
          Element child = Tgit.firstChild;
          Tgit = null;
          while (child != null) {
            if (child._name == name) {
              if (ind >= arr.Length - 1) {
                return child;
              } else {
                ind++;
                name = arr[ind];
                Tgit = child;
                break;
              }
            }
            child = child.nextElement;
          } if (Tgit != null) continue; else break;
        }
      return null;
    }

    public delegate bool ElementFilter(Element element);
    public Element GetParent(ElementFilter filter) {
      // Starts at the parent, never testing this element itself, and returns the nearest ancestor
      // the filter accepts.
      Element node = this.parentNode;
      while (node!=null) {
        if (filter(node)) return node;
        node = node.parentNode;
      }
      return null;
    }

    public bool IsChild(Element parent) {
      // True when parent is any ancestor, not only the direct parent.
      Element node = this.parentNode;
      if (node == parent) return true;
      while (node != null) {
        if (node == parent) return true;
        node = node.parentNode;
      }
      return false;
    }

    public T GetChild<T>(bool recurently = false) where T : Element {
      // With recurently set, the search is depth-first pre-order: a child is tested, then its
      // whole subtree, before the next sibling.
      Element child = this.firstChild;
      while (child != null) {
        if (child is T) return child as T;
        if(recurently)
        {
          var res = child.GetChild<T>(true);
          if (res != null) return res;
        }
        child = child.nextElement;
      }
      return null;
    }

    public Element GetChild(ElementFilter filter, bool recurently = false) {
      Element child = this.firstChild;
      while (child != null) {
        if (filter(child)) return child;
        if (recurently) {
          var res = child.GetChild(filter,true);
          if (res != null) return res;
        }
        child = child.nextElement;
      }
      return null;
    }

    public Element EachChildren(Action<Element> handler, bool recurently = false) {
      // next is captured before the handler runs, so the handler may cut or remove the current
      // child without breaking the walk. With recurently, a child's subtree is visited after the
      // handler, so it includes any children the handler appended.
      Element child = this.firstChild;
      Element next;
      while (child != null) {
        next = child.nextElement;
        handler(child);
        if (recurently) child.EachChildren(handler,true);
        child = next;
      }
      return this;
    }

    public Element GetNeighbor(ElementFilter filter) {
      // Searches all of the parent's children, this element included, and needs a parent.
      var child = this.parentNode.firstChild;
      while (child != null) {
        if (filter(child)) return child;
        child = child.nextElement;
      }
      return null;
    }

      //события DOM
    public Element Append(Element pElem,params Element[] addElems)
    {
      // Appends in argument order, each one after the previous.
      Append(pElem);
      for (int i = 0; i < addElems.Length; i++)
        Append(addElems[i]);
      return this;
    }

    public Element Append(Element pElem)
    {
      // A removed element cannot take children, so the incoming element is removed instead and its
      // pooled resources are released.
      if (removed) { pElem.Remove(); return this; };
      if (pElem.isOuterElement) haveOuterElement = true;
      if (pElem.parentNode != null) pElem.Cut();
      // owner?.Equals gives null when the child has no owner, and ?? true turns that into a
      // rebind. A child with the same owner is left as it is.
      if (!pElem.owner?.Equals(owner) ?? true) pElem.SetOwner(owner);
      // 3d-ness flows downward: a 3d parent makes the child 3d, while a 3d child under a 2D parent
      // only logs a warning and stays 3d.
      if (!_is3d && pElem._is3d) Console.Warrning("Попытка разместить 3d GUI в 2D");
      if (this._is3d)
      {
        pElem._is3d = true;
      }

      // Focusable children join the nearest tab group found above this element, since the search
      // starts at this element's parent. A tab index of 0 is replaced by the group's current
      // maximum plus one, so unnumbered elements go to the end in append order. The child must
      // already hold an int _tabIndex attribute.
      if (pElem is IFocusElement) {
        var tabGroup = this.GetParent((Element sender) => { return sender.attr.ContainsKey("_tabGroup"); });
        if (tabGroup != null) {
          if ((int)pElem.attr["_tabIndex"] == 0) {
            pElem.attr["_tabIndex"] = tabGroup.GetMaxChildTabIndex() + 1;
          }
          tabGroup.IndertIntoTabGroup(pElem);
        }
      }

      // The first child is parented under this transform directly. Later children go through
      // SetNext on the current last sibling, which parents them the same way. The local rotation
      // is reapplied because the transform has just moved to a new parent.
      if (firstChild == null)
      {
        firstChild = pElem;
        pElem.goTransform.parent = this.goTransform;
        if (pElem._rotationAngle != 0) pElem.goTransform.localRotation = Quaternion.Euler(0f, 0f, pElem._rotationAngle);
        else pElem.goTransform.localRotation = Quaternion.identity;
        pElem.parentNode = this;
        if (pElem._is3d)
        {
          //positioning
          pElem.worldPosition = pElem._position;
          // Assigning each value to itself re-runs the 3d setters, so the stored position and
          // rotation are written to the re-parented transform.
          pElem.rotation = pElem.rotation;
        }
      }
      else
      {
        Element pEl = firstChild;
        while (pEl.nextElement != null) pEl = pEl.nextElement;
        pEl.SetNext(pElem);
      }
      bNeedRebuild = true;
      pElem.bNeedRebuild = true;
      // A child added under an element that is not actually visible is deactivated together with
      // its subtree. Its own bVisible is left as it was, so it appears when this element is shown.
      if (!realVisible) {
        pElem.HideAction();
        pElem.HideChildren();
      }
      return this;
    }

    public Element Append(Element[] pElem)
    {
      for (int i = 0; i < pElem.Length; i++)
        Append(pElem[i]);
      return this;
    }

    public void SetNext(Element pElem)
    {
      // Inserts the element directly after this one rather than at the end of the list, taking
      // this element's parent. When this element has no parent, the incoming element is only cut
      // from its old place and nothing else happens.
      if (pElem.parentNode != null) pElem.Cut();
      if (this.parentNode != null)
      {
        pElem.goTransform.parent = this.parentNode.goTransform;

        if (pElem._rotationAngle != 0) pElem.goTransform.localRotation = Quaternion.Euler(0f, 0f, pElem._rotationAngle);
        else pElem.goTransform.localRotation = Quaternion.identity;

        if (pElem._is3d)
        {
          //*позиционирование*
          pElem.worldPosition = pElem._position;
          pElem.rotation = pElem.rotation;
        }

        pElem.parentNode = this.parentNode;
        this.parentNode.bNeedRebuild = true;

        if (nextElement == null)
        {
          nextElement = pElem;
          pElem.previousElement = this;
        }
        else
        {
          nextElement.previousElement = pElem;
          pElem.nextElement = nextElement;
          pElem.previousElement = this;
          nextElement = pElem;
        }
      }
    }

    public void DetachChildrens()
    {
      // Only forgets the head of the child list. The children keep their parentNode, sibling links
      // and transform parent, but Update, Remove and the tree walks starting here no longer reach
      // them.
      firstChild = null;
    }
  }
}
