/*
 * Turns a boat part into a clickable door or gunport that swings or slides over several frames,
 * with a copied box collider on the walk collider kept in step. Setup must run first: it reparents
 * the part onto the boat model and creates the copy, whose transform OpenOrClose mirrors each
 * frame. OnActivate ignores clicks while a motion runs and otherwise moves the part the opposite
 * way to its current state.
 */
using System.Collections;
using UnityEngine;

namespace exploration
{
    public class GPButtonCustomDoor : GoPointerButton
    {
        public Transform importedActualBoat;
        public BoatEmbarkCollider embarkCol;
        Transform walkCol;
        
        public float slideDistance;
        bool open = false;
        bool inMotion = false;

        public InteriorEffectsTrigger[] interiorAudios;

        public void Setup()
        {
            transform.parent = importedActualBoat;
            
            BoxCollider visualCollider = GetComponent<BoxCollider>();
            BoxCollider colCopy = new GameObject("trapdoor").AddComponent<BoxCollider>();
            colCopy.center = visualCollider.center;
            colCopy.size = visualCollider.size;
            
            colCopy.transform.parent = embarkCol.walkCollider;
            // Copies local values, so the collider takes the same pose under the walk collider
            // that the door has under the boat model.
            colCopy.transform.localPosition = transform.localPosition;
            colCopy.transform.localRotation = transform.localRotation;
            colCopy.transform.localScale = transform.localScale;

            
            walkCol = colCopy.transform;
        }

        public bool IsOpen()
        {
            return open;
        }

        public override void OnActivate()
        {
            if (inMotion)
            {
                return;
            }
            
            if (!open) 
                StartCoroutine(OpenOrClose(1));
            else 
                StartCoroutine(OpenOrClose(-1));
        }
        
        /// <summary>
        /// Total swing in degrees; when slideDistance is set it instead paces the slide, which
        /// covers slideDistance over this many progress units.
        /// </summary>
        public float angle;

        IEnumerator OpenOrClose(int direction)
        {
            // open flips at the start of the motion, so IsOpen reports the target state while the
            // part is still moving.
            inMotion = true;
            if (direction > 0)
            {
                open = true;

                
            }
            else
            {
                open = false;

                
            }
            
            float progress = 0f;
            while (progress < angle)
            {
                // Advances 125 units per second, with the last step clamped to land exactly on
                // angle: with angle 120 and 0.02 s frames, steps of 2.5 reach 120 after 48 frames.
                float innerDelta = Time.deltaTime * 125f;
                if ((progress + innerDelta) > angle)
                {
                    innerDelta = angle - progress;
                }
                if (slideDistance != 0f)
                {
                    transform.Translate(Vector3.up * direction * innerDelta * slideDistance/angle, Space.Self);
                    walkCol.localPosition = transform.localPosition;
                } 
                else
                {
                    transform.Rotate(Vector3.up, innerDelta * -direction, Space.Self);
                    walkCol.localRotation = transform.localRotation;
                }
                progress += innerDelta;
                yield return new WaitForEndOfFrame();
            }
            inMotion = false;
        }
    }
}
