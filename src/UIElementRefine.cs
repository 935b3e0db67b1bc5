using UnityEngine;

/// <summary>
/// The element panel's refine tab: the refining or generated element beside the board's element of
/// its type (sprite, name, bonus text) and what collecting it does to the board; its collect button
/// shows once the element is generated. prev and next step through the board's elements.
/// </summary>
public class UIElementRefine : MonoBehaviour
{
    static readonly string[] COLLECT_STATE_KEYS = { "ELEMENT_COLLECT_SET", "ELEMENT_COLLECT_EQUAL", "ELEMENT_COLLECT_UPPER", "ELEMENT_COLLECT_LOWER" };

    [SerializeField]
    Transform generated;
    [SerializeField]
    Transform board;
    [SerializeField]
    GameObject collectButton;

    ElementGenerationData shownGeneration;
    ElementType boardType;

    void Update()
    {
        ElementSystem es = SceneSystem.DATA.elementSystem;
        ElementGenerationState state = es.getGenerationState();
        // A new refining element (each reply of the player's data brings a new copy) turns the board
        // side to the element of its type.
        if (es.generating != shownGeneration)
        {
            shownGeneration = es.generating;
            if (state != ElementGenerationState.NonGeneration)
            {
                boardType = es.generating.elementData.type;
            }
        }
        show(board, es.elementBoard.getElementData(boardType));
        generated.gameObject.SetActive(state != ElementGenerationState.NonGeneration);
        collectButton.SetActive(state == ElementGenerationState.Generated);
        if (state != ElementGenerationState.NonGeneration)
        {
            ElementData next = es.generating.elementData;
            show(generated, next);
            generated.FindChild<UILabel>("Label (state)").text = Localizable.parse(COLLECT_STATE_KEYS[(int)es.elementBoard.getElementCollectState(next)]);
        }
    }

    static void show(Transform view, ElementData element)
    {
        view.FindChild<UISprite>("Sprite (element)").spriteName = element.getSpriteName();
        view.FindChild<UILabel>("Label (name)").text = element.getName();
        view.FindChild<UILabel>("Label (bonus)").text = element.getBonusText();
    }

    public void collect()
    {
        SceneSystem.DATA.collectElement();
    }

    public void prev()
    {
        ElementBoard elements = SceneSystem.DATA.elementSystem.elementBoard;
        boardType = elements.getPrevElementData(elements.getElementData(boardType)).type;
    }

    public void next()
    {
        ElementBoard elements = SceneSystem.DATA.elementSystem.elementBoard;
        boardType = elements.getNextElementData(elements.getElementData(boardType)).type;
    }
}
