/*
 * Runs pooled projectiles for skills. GetSkillObject hands out a disposed SkillObject from the
 * static list or adds a new one. CreateObject then loads the caster, target, block and speed, and
 * starts either a fly object or a collider object. A fly object waits a distance-based time on a
 * caster timer and then runs onObjectHit on its target. A collider object moves a fixed distance
 * in steps and hits each copied target it passes at most once, and disposal clears per-use state
 * and flags the object for reuse.
 */
using System.Collections.Generic;
using System;

namespace NordeRen.Scripts.FightHandler {
    public class SkillObject {
        public static int ObjectID = 1;

        private FightTimer _timer;
        private SkillData _skillData;
        private SkillObjectBlock _skillObjectBlock;
        private HeroController _caster;
        private HeroController _target;

        private List<HeroController> _collideTargetList = new List<HeroController>();
        private int _collideBit;
        private bool isFaceRight;
        private int _maxHitCount;

        public bool IsDepose {
            get;
            set;
        }

        public int GamePos {
            get;
            set;
        }

        public int MoveSpeed {
            get;
            set;
        }

        /// <summary>
        /// A pool shared by all skill objects. ClearTimer empties it, and entries are reused
        /// through their IsDepose flag rather than removed.
        /// </summary>
        public static List<SkillObject> objectList = new List<SkillObject>();

        public static void ClearTimer() {
            objectList.Clear();
        }

        public static SkillObject GetSkillObject() {
            for (int i = 0; i < objectList.Count; i++) {
                if (objectList[i].IsDepose) {
                    objectList[i].IsDepose = false;
                    return objectList[i];
                }
            }
            SkillObject obj = new SkillObject();
            objectList.Add(obj);
            return obj;
        }

        private void DeposeSkillObject() {
            _collideTargetList.Clear();
            IsDepose = true;
        }

        private void OnFlyEnd(object o) {
            if (_skillObjectBlock.onObjectHit != null && !_caster.Dead) {
                _caster.ProcessSkillBlock(_skillData, _skillObjectBlock.onObjectHit, _target);
                DeposeSkillObject();
            }
        }

        private void CreateFlyObject() {
            // This uses integer division: a caster at 0, a target at 1000 and a MoveSpeed of 100
            // give a duration of 10.
            var dis = System.Math.Abs(_target.GamePos - _caster.GamePos);
            int duration = dis / MoveSpeed;
            _timer = _caster.CreateHeroTimer(duration, duration, OnFlyEnd);

            // The visual is created only when there is a Behavior and a live target; the timer
            // runs either way.
            if (_caster.Behavior != null) {
                if (!_target.Dead) {
                    _caster.Behavior.CreateSkillObject(_skillObjectBlock, _target.Behavior, duration);
                }
            }
        }

        private void OnCollide(HeroController target) {
            if (_skillObjectBlock.onObjectHit != null) {
                _caster.ProcessSkillBlock(_skillData, _skillObjectBlock.onObjectHit, target);
            }
            _maxHitCount--;
            if (_maxHitCount <= 0) {
                _timer.DeposeTimer();
            }
        }

        private void ColliderObjectStep(object o) {
            if (isFaceRight) {
                GamePos += MoveSpeed;
            } else {
                GamePos -= MoveSpeed;
            }

            for (int i = 0; i < _collideTargetList.Count; i++) {
                // Each target is tracked by bit 1 << UID in _collideBit; for example, UID 3 sets
                // bit 8. So a target is hit at most once per object.
                var bit = 1 << _collideTargetList[i].UID;
                if ((_collideBit & bit) == 0) {
                    if (isFaceRight) {
                        // A hit registers once the object has moved past the target's position in
                        // its direction of travel.
                        if (GamePos > _collideTargetList[i].GamePos) {
                            OnCollide(_collideTargetList[i]);
                            _collideBit |= bit;
                        }
                    } else {
                        if (GamePos < _collideTargetList[i].GamePos) {
                            OnCollide(_collideTargetList[i]);
                            _collideBit |= bit;
                        }
                    }
                }
            }
        }
        private void ColliderMoveEnd(object o) {
            DeposeSkillObject();
        }

        private void CreateColliderObject() {
            // A fixed travel distance. With a MoveSpeed of 100, the duration is 5000 / 100 = 50.
            int movePos = 5000;

            int duration = movePos / MoveSpeed;
            _timer = _caster.CreateHeroTimer(duration, 1, ColliderMoveEnd, ColliderObjectStep);

            isFaceRight = _caster.FaceRight;

            // Targets are copied when the object is created, so later changes to the caster's list
            // do not affect this object.
            for (int i = 0; i < _caster.TargetList.Count; i++) {
                _collideTargetList.Add(_caster.TargetList[i]);
            }

            if (_caster.Behavior != null) {
                if (_caster.FaceRight) {
                    _caster.Behavior.CreateSkillObject(_skillObjectBlock, movePos, duration);
                }else {
                    _caster.Behavior.CreateSkillObject(_skillObjectBlock, -movePos, duration);
                }
            }
        }

        public void CreateObject(SkillData skillData, SkillObjectBlock skillObjectBlock, HeroController caster, HeroController target) {
            if (skillObjectBlock != null) {
                _skillData = skillData;
                _caster = caster;
                _skillObjectBlock = skillObjectBlock;
                _target = target;

                GamePos = caster.GamePos;
                // The block's speed is scaled by 10, and a zero block speed falls back to 10, so
                // it cannot cause a division by zero in the create methods.
                MoveSpeed = _skillObjectBlock.moveSpeed != 0 ? _skillObjectBlock.moveSpeed * 10 : 10;
                // Reset here because pooled objects keep old values, and a stale bit would skip a
                // target.
                _collideBit = 0;
                _maxHitCount = skillObjectBlock.maxHitCount;

                if (FightConfig.DEBUG) {
                    if (_skillObjectBlock.moveSpeed == 0) {
                        FightController.LogError(skillData.Def.ID + "  object move speed is 0");
                    }
                }

                switch (_skillObjectBlock.type) {
                    case SkillObjectType.FlyObject:
                        CreateFlyObject();
                        break;
                    case SkillObjectType.ColliderObject:
                        CreateColliderObject();
                        break;
                    default:
                        if (FightConfig.DEBUG) {
                            FightController.LogError(skillData.Def.ID + " Can't get object type in CreateObject");
                        }
                        break;
                }
            }else {
                if (FightConfig.DEBUG) {
                    FightController.LogError(skillData.Def.ID + " Can't get object block in CreateObject");
                }
            }
        }
    }
}
