/*
 * A held knife that moves a hostile sosig it is stabbed into onto IFF 0. Each FVRUpdate samples
 * the stabbed link, moves the chip out or in with the trigger, and shows the border while the chip
 * is out over a live target. It also starts or interrupts the hackering coroutine from the
 * touchpad. hackering waits hackTime while numberShuffle animates the readout, then heals and
 * toughens the sosig, adds a nameplate and records it in hackedSosigs; in TNH it also takes the
 * sosig out of the manager's lists. Later frames keep hacked sosigs near the player's head and
 * switch them to Assault when they have a fresh target.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using FistVR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;



namespace GaldaTo
{
    public class hackerKnife : FVRPhysicalObject
    {
        public AudioEvent startHacking;
        public AudioEvent hackingInterrupted;
        public AudioEvent hackingFinished;
        /// <summary>
        /// Overwritten every FVRUpdate from MP.m_stabbedLink, and null whenever that link is.
        /// </summary>
        private SosigLink target;
        /// <summary>
        /// Kept from the startHacking call so that either interrupt branch can stop that sound
        /// through Source.
        /// </summary>
        private FVRPooledAudioSource hackingNoise;
        [Header("Hacking Configs")]
        public float hackTime = 2.5f;
        /// <summary>
        /// Units per second that chipMovement moves the chip, scaled by Time.deltaTime on each
        /// step.
        /// </summary>
        public float chipSpeed;
        public Transform trigger; 
        public Transform triggerEnd;
        public AudioEvent chipGoesOut;
        public AudioEvent chipGoesIn;
        public Transform chip;
        public Transform chipStart;
        public Transform chipOut;
        /// <summary>
        /// The chipMovement that is running, kept so a press or release can stop it before starting
        /// the other direction.
        /// </summary>
        private IEnumerator chipCoroutine;
        /// <summary>
        /// The trigger's rest pose, captured in Start. UpdateTriggerPress lerps from it and
        /// EndInteraction restores it.
        /// </summary>
        private Vector3 triggerStartVector;
        /// <summary>
        /// True only once the chip has fully reached chipOut, and cleared as soon as it starts back
        /// in.
        /// </summary>
        private bool chipExposed = false;
        private bool isHacking = false;
        /// <summary>
        /// Latch set when the chip is sent out and cleared when it is sent in, so each crossing of
        /// the 0.75 trigger threshold starts one movement.
        /// </summary>
        private bool triggerDown = false;
        private bool borderOn = false;
        public GameObject shuffledNumbers;
        private Text numberDisplay;
        public GameObject border;
        /// <summary>
        /// Every sosig this knife has converted. FVRUpdate drops null entries and steers the rest
        /// each frame.
        /// </summary>
        public List<Sosig> hackedSosigs;
        private bool isSosigDead = false;
        public bool sosigIsFriendly = false;
        /// <summary>
        /// Lets the dead and friendly sample run once per stab, and resets once target becomes
        /// null.
        /// </summary>
        private bool sosigChecked = false;

        //TNH Refrences
        [HideInInspector]
        public TNH_Manager tnhmanager;

        /// <summary>
        /// Environment layer only, used for the line test when a hacked sosig is moved near the
        /// player.
        /// </summary>
        private LayerMask Mask;

        public nameList nameList;
        public GameObject nameplate;

        public override void Start()
        {
            Mask = LayerMask.GetMask(new[]{"Environment"});
            // Outside TNH this stays null, which makes hackering skip removeFromTNHLists.
            if (GM.TNH_Manager != null)
            {
                tnhmanager = GM.TNH_Manager;
            }
            triggerStartVector = trigger.localPosition;
            numberDisplay = shuffledNumbers.GetComponent<Text>();
        }

        public override void FVRUpdate()
        {
            base.FVRUpdate();
            target = MP.m_stabbedLink;
            

            // Dead and friendly state are sampled once per stab, so a sosig that dies while
            // stabbed is still caught by the border and interruption checks, which read BodyState
            // directly.
            if (!sosigChecked && target != null) 
            {
            
                if (target.S.BodyState == Sosig.SosigBodyState.Dead)
                {
                    isSosigDead = true;
                }
                else
                {
                    isSosigDead = false;
                }

                // IFF 0 counts as friendly, so any sosig already on IFF 0, hacked or not, cannot
                // be hacked.
                if (target.S.E.IFFCode == 0)
                {
                    sosigIsFriendly = true;
                }
                else
                {
                    sosigIsFriendly = false;
                }

                sosigChecked = true;
            }
            else if (sosigChecked && target == null)
            {
                sosigChecked = false;
            }
            
            

            //chip presentation
            if (!triggerDown && !chipExposed && this.m_hand != null && m_hand.Input.TriggerFloat >= 0.75f)
            {
                // chipExposed was cleared when retraction began, so a press during retraction
                // stops it and extends the chip from wherever it is.
                if (chipCoroutine != null) StopCoroutine(chipCoroutine);
                SM.PlayCoreSound(FVRPooledAudioType.Generic, chipGoesOut, transform.position);
                chipCoroutine = chipMovement(true);
                StartCoroutine(chipCoroutine);
                triggerDown = true;
            }
            else if (triggerDown && chipExposed && this.m_hand != null && m_hand.Input.TriggerFloat < 0.75f)
            {
                // Needs chipExposed, so a release before the chip is fully out retracts it only
                // after extension has finished.
                if (chipCoroutine != null) StopCoroutine(chipCoroutine);
                SM.PlayCoreSound(FVRPooledAudioType.Generic, chipGoesIn, transform.position);
                chipCoroutine = chipMovement(false);
                StartCoroutine(chipCoroutine);
                triggerDown = false;
            }

            
            //border stuff
            if (chipExposed && target != null && target.S.BodyState != Sosig.SosigBodyState.Dead && this.m_hand != null)
            {
                // The digits stay hidden until numberShuffle turns them on.
                border.SetActive(true);
                borderOn = true;
            }
            else if ((!chipExposed && borderOn) || (target == null || this.m_hand == null || target.S.BodyState == Sosig.SosigBodyState.Dead))
            {
                // Runs whenever any condition is lost, and also ends the readout. The string form
                // of StopCoroutine matches the string StartCoroutine in hackering.
                border.SetActive(false);
                shuffledNumbers.SetActive(false);
                borderOn = false;
                StopCoroutine("numberShuffle");
            }


            //hacking
            if (!isHacking && !isSosigDead && !sosigIsFriendly && target != null && this.m_hand != null && chipExposed && this.m_hand.Input.TouchpadDown && Vector2.Angle(m_hand.Input.TouchpadAxes, Vector2.down) < 45)
            {
                // TouchpadDown fires on the press itself, and the angle test accepts only touches
                // within 45 degrees of straight down. For example, axes (0.5, -0.6) are about 40
                // degrees off, so they start a hack.
                hackingNoise =  SM.PlayCoreSound(FVRPooledAudioType.Generic, startHacking, transform.position);
                StartCoroutine("hackering"); 
               
                isHacking = true;
            }
            else if (isHacking && !isSosigDead && target != null && this.m_hand != null && chipExposed && !this.m_hand.Input.TouchpadPressed)
            {
                // Letting go of the pad cancels the hack, and the next press must hold for the
                // full hackTime again.
                hackingNoise.Source.Stop();
                SM.PlayCoreSound(FVRPooledAudioType.Generic, hackingInterrupted, transform.position);

                StopCoroutine("hackering");
                
                isHacking = false;
            }
            else if (isHacking && (target == null || this.m_hand == null || !chipExposed || target.S.BodyState == Sosig.SosigBodyState.Dead))
            {
                // A lost target, a lost hand, a retracting chip or a dead sosig ends the hack the
                // same way a release does.
                hackingNoise.Source.Stop();
                SM.PlayCoreSound(FVRPooledAudioType.Generic, hackingInterrupted, transform.position);

               
                StopCoroutine("hackering");
               
                isHacking = false;
            }


            if (hackedSosigs.Count > 0)
            {
                if (hackedSosigs.Count > 0)
                {
                    // Walks backwards so that RemoveAt does not shift entries that have not yet
                    // been checked.
                    for (int i = hackedSosigs.Count - 1; i > -1; i -= 1)
                        if (hackedSosigs[i] == null)
                        {
                            hackedSosigs.RemoveAt(i);
                            
                        }


                    foreach (var ally in hackedSosigs.ToList())
                    {
                        // Stunned allies are left where they are.
                        if (ally.m_isStunned == false)
                        {

                            // An ally is redirected only when its assault point is more than 6 m
                            // from the head, so allies already near the player are not moved each
                            // frame.
                            if (Vector3.Distance(GM.CurrentPlayerBody.Head.position, ally.m_assaultPoint) > 6.0f)
                            {
                                var isColliding = true;
                                int tries = 0;
                                // Retries until a point is found with no Environment geometry
                                // between the head and it; with walls on every side the ally keeps
                                // its point after ten tries, and a later frame tries again.
                                while (isColliding && tries++ < 10)
                                { 
                                    // The int Random.Range(0,2) gives 0 or 1, so the sign is -1 or
                                    // +1; for example, 0 and 2.2 give -2.2. The new point
                                    // therefore lies 1.5 to 3 away on both X and Z, at head
                                    // height.
                                    float offsetX = (UnityEngine.Random.Range(0,2) * 2 - 1) * UnityEngine.Random.Range(1.5f,3f);
                                    float offsetZ = (UnityEngine.Random.Range(0,2) * 2 - 1) * UnityEngine.Random.Range(1.5f, 3f);

                                    Vector3 point = new Vector3(GM.CurrentPlayerBody.Head.position.x + offsetX,
                                        GM.CurrentPlayerBody.Head.position.y,
                                        GM.CurrentPlayerBody.Head.position.z + offsetZ);

                                    // True when Environment geometry lies between the head and the
                                    // point, which rejects the point and loops again.
                                    isColliding = Physics.Linecast(GM.CurrentPlayerBody.Head.position, point,Mask);
                                    
                                    if(!isColliding){
                                        ally.CommandAssaultPoint(point);
                                    }

                                }

                            }
                        }
               
                    }
                }
                
                foreach (var hackedOne in hackedSosigs)
                {
                    // Called on every frame that a dead sosig is still in the list.
                    if (hackedOne.BodyState == Sosig.SosigBodyState.Dead)
                    {
                        hackedOne.TickDownToClear(3f);
                    }
                    
                    // Moves a follower on SecondaryFollowTarget to Assault once it has a fresh
                    // target and entity recognition of at least 0.65.
                    if (hackedOne.Priority.HasFreshTarget() && hackedOne.CurrentOrder == Sosig.SosigOrder.SecondaryFollowTarget && hackedOne.m_entityRecognition >= .65f){
                        hackedOne.SetCurrentOrder(Sosig.SosigOrder.Assault);

                    }
                }
            }
        }

        public override void UpdateInteraction(FVRViveHand hand)
        {
            base.UpdateInteraction(hand);
            // Each held frame moves the trigger model to match the analog trigger value.
            UpdateTriggerPress(hand);
        }

        public override void EndInteraction(FVRViveHand hand)
        {
            base.EndInteraction(hand);
            // Returns the trigger to rest, because UpdateTriggerPress stops running once the knife
            // is released.
            trigger.localPosition = triggerStartVector;
        }

        public void UpdateTriggerPress(FVRViveHand hand)
        {
            // TriggerFloat runs from 0 to 1, so a value of 0.5 places the trigger halfway between
            // its rest pose and triggerEnd.
            trigger.localPosition = Vector3.Lerp(triggerStartVector, triggerEnd.localPosition, hand.Input.TriggerFloat);
        }

        IEnumerator hackering()
        {
            // Captured before the wait, so the IFF change lands on the entity that was stabbed
            // when the hack began.
            AIEntity entity = target.S.E;
            // Runs alongside the wait, and only the border branch stops it.
            StartCoroutine("numberShuffle");
            yield return new WaitForSeconds(hackTime);
            
            // Moves the sosig onto IFF 0, the same team the friendly check looks for; the knife
            // still in it must not hack it again.
            entity.IFFCode = 0;
            sosigIsFriendly = true;
            EmotionalConnection(nameplate);
            healHackedSosig(target);
            
            // From the next FVRUpdate onward, this sosig's assault point and orders are managed by
            // the loops above.
            hackedSosigs.Add(target.S);
            isHacking = false;
            SM.PlayCoreSound(FVRPooledAudioType.Generic, hackingFinished, this.transform.position);
            if (tnhmanager != null)
            {
                removeFromTNHLists(target.S);
            }

        }

        IEnumerator chipMovement(bool activate)
        {
            if (activate)
            {
                // MoveTowards returns the exact target once it is within one step, so the equality
                // test ends. At a chipSpeed of 2 and 0.01 s frames, each step covers 0.02 units.
                while (chip.localPosition != chipOut.localPosition)
                {
                    chip.localPosition = Vector3.MoveTowards(chip.localPosition, chipOut.localPosition, chipSpeed * Time.deltaTime);
                    yield return null;
                }

                // Set only on arrival, which the border and hacking checks rely on.
                chipExposed = true;
            }
            else
            {
                // Cleared before the chip moves, so hacking and the border end at once.
                chipExposed = false;
                while (chip.localPosition != chipStart.localPosition)
                {
                    chip.localPosition = Vector3.MoveTowards(chip.localPosition, chipStart.localPosition, chipSpeed * Time.deltaTime);
                    yield return null;
                }
            }
            

           
        }

        IEnumerator numberShuffle()
        {
            // 19 never equals a roll of 0 to 9, so the first pass takes the rolled digits as they
            // are.
            int num0 = 19;
            int num1 = 19;
            int num2 = 19;
            float timer = 0f;
            
            shuffledNumbers.SetActive(true);

            while (timer <= 2.5)
            {
                // Three stages: below 0.6 all digits roll, below 1.6 the first digit shows 2 while
                // two roll, and after that only the last digit rolls, behind "25".
                if (timer < .6)
                {
                    timer += Time.deltaTime;
                    int rand0 = UnityEngine.Random.Range(0, 10);
                    // A roll equal to the shown digit is bumped up by one, or down from 9, so the
                    // digit changes on every tick. For example, 4 rolled again becomes 5, and 9
                    // rolled again becomes 8.
                    if (num0 == rand0 && num0 < 9)
                    {
                        num0 += 1;
                    }
                    else if (num0 == rand0 && num0 > 0)
                    {
                        num0 -= 1;
                    }
                    else
                    {
                        num0 = rand0;
                    }
                    
                    int rand1 = UnityEngine.Random.Range(0, 10);
                    if (num1 == rand1 && num1 < 9)
                    {
                        num1 += 1;
                    }
                    else if (num1 == rand1 && num1 > 0)
                    {
                        num1 -= 1;
                    }
                    else
                    {
                        num1 = rand1;
                    }
                    
                    int rand2 = UnityEngine.Random.Range(0, 10);
                    if (num2 == rand2 && num2 < 9)
                    {
                        num2 += 1;
                    }
                    else if (num2 == rand2 && num2 > 0)
                    {
                        num2 -= 1;
                    }
                    else
                    {
                        num2 = rand2;
                    }
                    numberDisplay.text = num0.ToString() + num1.ToString() + num2.ToString();
                    
                }
                else if (timer < 1.6)
                {
                    timer += Time.deltaTime;
                    int rand1 = UnityEngine.Random.Range(0, 10);
                    if (num1 == rand1 && num1 < 9)
                    {
                        num1 += 1;
                    }
                    else if (num1 == rand1 && num1 > 0)
                    {
                        num1 -= 1;
                    }
                    else
                    {
                        num1 = rand1;
                    }
                    int rand2 = UnityEngine.Random.Range(0, 10);
                    if (num2 == rand2 && num2 < 9)
                    {
                        num2 += 1;
                    }
                    else if (num2 == rand2 && num2 > 0)
                    {
                        num2 -= 1;
                    }
                    else
                    {
                        num2 = rand2;
                    }
                    
                    numberDisplay.text = "2" + num1.ToString() + num2.ToString();
                }
                else if (timer < 2.6)
                {
                    timer += Time.deltaTime;
                    int rand2 = UnityEngine.Random.Range(0, 10);
                    if (num2 == rand2 && num2 < 9)
                    {
                        num2 += 1;
                    }
                    else if (num2 == rand2 && num2 > 0)
                    {
                        num2 -= 1;
                    }
                    else
                    {
                        num2 = rand2;
                    }
                    
                    numberDisplay.text = "25" + num2.ToString();
                }

                // Each tick adds both deltaTime and 0.05 while waiting 0.05 s; for example, a 0.02
                // s deltaTime moves timer by 0.07.
                timer += 0.05f;
                yield return new WaitForSeconds(0.05f); 
            }
            
            // Once timer passes 2.5, the readout settles on 255.
            numberDisplay.text = "255";
            yield return null;

        }

        public void healHackedSosig(SosigLink target)
        {

            for (int i = 0; i < target.S.Links.Count; i++)
            {
                target.S.Links[i].HealIntegrity(1);
            }

            target.S.CleanUpDecals();
            target.S.HealSosig(target.S.m_maxMustard);
            // The multipliers are scaled, not set: 1 becomes 0.75 for projectile, 0.65 for melee
            // and 0.7 for explosive, and any earlier value is scaled the same way.
            target.S.DamMult_Projectile *= .75f;
            target.S.DamMult_Melee *= .65f;
            target.S.DamMult_Explosive *= .7f;
            target.S.E.MaximumSightFOV = 230;
        }

        public void EmotionalConnection(GameObject nameBox)
        {
            // The int Random.Range excludes the upper bound, giving an index from 0 to Count-1.
            // names needs at least one entry, because an empty list makes the indexer throw.
            var nameIndex = UnityEngine.Random.Range(0, nameList.names.Count);
            string displayedName = nameList.names[nameIndex];
            
            
            // Parented to the root of the stabbed sosig's hierarchy, so the nameplate moves with
            // the whole sosig.
            var display = Instantiate(nameBox, target.transform.root);
            foreach (Text text in display.GetComponentsInChildren(typeof(Text)))
            {
                text.text = displayedName;
            }
        }

        public void removeFromTNHLists(Sosig sosig)
        {
            // Set on the first match so that the later searches are skipped. A sosig found in no
            // list is left as it is.
            bool completed = false;
            
            
            foreach (var holdSosig in tnhmanager.m_curHoldPoint.m_activeSosigs)
            {
                if (!completed && sosig == holdSosig)
                {
                    // Breaking right after Remove leaves the foreach before it advances over the
                    // changed list, which would throw.
                    tnhmanager.m_curHoldPoint.m_activeSosigs.Remove(holdSosig);
                    Debug.Log("removed the sosig from the holdpool");
                    completed = true;
                    break;
                }
                
            }

            if (!completed)
            {
                // break leaves only the inner loop, and completed stops any remaining supply point
                // from matching.
                foreach (var supplyPoints in tnhmanager.SupplyPoints)
                {
                    foreach (var supplySosig in supplyPoints.m_activeSosigs)
                    {
                        if (!completed && sosig == supplySosig) 
                        {
                            supplyPoints.m_activeSosigs.Remove(supplySosig);
                            Debug.Log("removed the sosig from the supply pool");
                            completed = true;
                            break;
                        }
                     }
                
                }
            }

            if (!completed)
            {
                foreach (var patrolSquad in tnhmanager.m_patrolSquads)
                {
                    Debug.Log("Checked the first location of patrolSquads");
                    foreach (var patrolSosig in patrolSquad.Squad)
                    {
                        Debug.Log("Checked the first location of squad.count");
                        if (!completed && sosig == patrolSosig)
                        {
                            patrolSquad.Squad.Remove(patrolSosig);
                            Debug.Log("removed the sosig from the patrol pool");
                            completed = true;
                            break;
                        }
                        
                    }
                }
            }
            
            
        }

    }




}
