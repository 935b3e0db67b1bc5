/*
 * Blinks a structure's mesh offset color. Blinking starts while it is the DragSystem selection,
 * and again whenever the Draggable overlapping flag changes. An overlapping structure at unit
 * scale is tinted red, otherwise white. Blink alternates two gray levels every half second, and
 * StartBlink stops any previous blink first so only one runs. When a StructureMeshControl is
 * present, a blink started by an overlap change is stopped on the next frame unless the structure
 * is selected.
 */
using UnityEngine;
using System.Collections;


public class HomeStructureEffect : MonoBehaviour
{
    private Draggable draggable;


    private bool isBlink=false;

    private static Color colorMaskWhile = new Color(1F, 1F, 1F);
    private static Color colorMaskRed = new Color(1F, 0F, 0F);

    private Color defaultColor=new Color(0.5f, 0.5f, 0.5f,1.0f);
    private Color toColor=new Color(0.7f, 0.7f, 0.7f,1.0f);

    private StructureMeshControl meshControl;

    /// <summary>
    /// Multiplies both blink colors. With the red mask, toColor (0.7, 0.7, 0.7) becomes (0.7, 0,
    /// 0).
    /// </summary>
    private Color colorMask= colorMaskWhile;

    private IEnumerator blinkCoroutine=null;
    private bool oldOverlapping = false;

    void Start()
    {
        draggable = GetComponent<Draggable>();
        meshControl = GetComponent<StructureMeshControl>();
    }


    void Update()
    {
        // Static 유닛 에.   드래그 블링크 이펙트
        if (meshControl != null)
        {
            if (DragSystem.SELECTED == this.gameObject && !isBlink)
            {
                //블링크 시작
                StartBlink();
             }
            else if (DragSystem.SELECTED != this.gameObject && isBlink)
            {
                //블링크 종료
                StopBlink();
            }
        }

        // 건물 가능여부 에 따른 블링크 이펙트
        if(draggable != null )
        {
            if(oldOverlapping !=draggable.overlapping )
            {
               // Red applies only when the scale is exactly Vector3.one.
               if(draggable.overlapping && this.transform.localScale == Vector3.one)
               {
                    colorMask = colorMaskRed;
               }
               else
               {
                    colorMask = colorMaskWhile;
               }


                // Restarts even while already blinking, so a new mask takes effect at once.
                StartBlink();
            }


            oldOverlapping = draggable.overlapping;
        }

    }

    void StartBlink()
    {
        StopBlink();

        isBlink =true;
        blinkCoroutine = Blink();
        StartCoroutine(blinkCoroutine);
    }

    void StopBlink()
    {
        isBlink = false;

        if(blinkCoroutine!=null)
        {
            StopCoroutine(blinkCoroutine);
            blinkCoroutine = null;

            if (meshControl != null)
            {
                // Restores the default color under the current mask with zero transition time.
                // This happens only when a blink was actually running.
                meshControl.setOffsetColor(defaultColor * colorMask, 0);
            }
        }

    }

    IEnumerator Blink()
    {
        float time=0.5f;

        while (true)
        {
            {
                if (meshControl != null)
                {
                    meshControl.setOffsetColor(toColor * colorMask, time);
                }
            }
            yield return new WaitForSeconds(time);
            {
                if (meshControl != null)
                {
                    meshControl.setOffsetColor(defaultColor * colorMask, time);
                }
            }
            yield return new WaitForSeconds(time);
        }
    }


}
