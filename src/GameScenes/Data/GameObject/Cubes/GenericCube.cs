/*
 * Standard cube. Update counts idle time and starts a random idle animation after a random wait.
 * The destroy methods queue one DirectDestroyCube message for the board and mark the cube
 * destroyed. Value tracks how many cubes are stacked into this one and is shown on a StacksGrp
 * child as Value minus one. The stack object is found lazily under SceneObject, so the value
 * methods need the scene object attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameScenes.Data.GameObject.Cubes
{
	public class GenericCube : AbstractGameObject
	{
	    public enum CubeEventType
	    {
	        DirectDestroyCube = 0
	    }

        private const float TIME_BEFORE_START_RANDOM_IDLE = 3f;

        public int Value { get; private set; }
        private float _currentTimeIdle;
        private float _maxPlayTimeIdle = 3f;
        private bool _isDestroy = false;
	    private Transform stack;
	    private TextCtrl stackText;

        public GenericCube ()
        {
            OutputMessageList = new List<MessageData>();
            _maxPlayTimeIdle = randomPlayTime;
            Value = 1;
        }

        /// <summary>
        /// Each read draws a new wait between 3.5 and 6 seconds.
        /// </summary>
        private float randomPlayTime
        {
            get 
            {
                return TIME_BEFORE_START_RANDOM_IDLE + UnityEngine.Random.Range(0.5f, 3f);
            }
        }

        /// <summary>
        /// While ActiveIdle, time accumulates until the drawn wait passes; then a random idle is
        /// requested and the timer restarts with a new wait. In any other state the timer resets on
        /// every call.
        /// </summary>
        public override void Update ()
        {
            if (MainState == ObjectState.ActiveIdle)
            {
                _currentTimeIdle += Time.deltaTime;
                if (_currentTimeIdle < _maxPlayTimeIdle)
                {
                    return;
                }
                StartPlayRandomAtiveIdleSubState();
            }

            _currentTimeIdle = 0;
            _maxPlayTimeIdle = randomPlayTime;
        }
        
        public override void Destroy ()
        {
            // Message data is [0, board position, cube type], sent from Turn to Board; each call
            // queues another message.
            MessageData message = new MessageData();
            message.From = (int)MessageType.Turn;
            message.To = (int)MessageType.Board;
            message.EventType = (int)CubeEventType.DirectDestroyCube;
            List<object> data = new List<object>();
            data.Add (0);
            data.Add (PositionInBoard);
            data.Add (Type);
            message.Data = data;
            
            OutputMessageList.Add(message);
            _isDestroy = true;
        }
        
        /// <summary>
        /// Queues the same message and sets the same flag as Destroy.
        /// </summary>
        public override void DestroyNoScore ()
        {
            Destroy();
        }
        
        public override void InDirectDestroy ()
        {
            Destroy();
        }

        public bool IsCubeMarkAsDestroyed()
        {
            return _isDestroy;
        }

	    /// <summary>
	    /// Caches the stack child; if it is absent, the search repeats on every call.
	    /// </summary>
	    private void GetStackObject()
	    {
	        if (stack != null)
	            return;
	        stack = SceneObject.Find("StacksGrp");
	        if (stack != null)
	        {
                stackText = stack.Find("Stacks").GetComponent<TextCtrl>();
	        }
	    }

        public void ResetValue()
        {
            Value = 1;
			GetStackObject();
            if (stack != null)
                stack.gameObject.SetActive(false);
        }

        public void SetValue(int toSet)
        {
            Value = toSet;
            GetStackObject();
            if (stack == null)
                return;
            // Value 1 is a single cube and hides the counter; Value 3 shows 2, the number of extra
            // cubes.
            stack.gameObject.SetActive(toSet > 1);
            if (Value > 1)
            {
                stackText.Text = (Value - 1).ToString();
            }
            else
                stackText.Text = string.Empty;
        }

        /// <summary>
        /// Unlike SetValue, this assumes the stack object exists. Example: Value 1 plus 1 gives 2,
        /// shown as 1.
        /// </summary>
        public void IncrementValue(int toAdd = 1)
        {
            Value += toAdd;
            GetStackObject();
            stack.gameObject.SetActive(Value > 1);
            stackText.Text = (Value - 1).ToString();
        }

        public void DecrementValue(int toDec = 1)
        {
            Value -= toDec;
            GetStackObject();
            stack.gameObject.SetActive(Value > 1);
            if (Value > 1)
            {
                stackText.Text = (Value - 1).ToString();
            }
            else
                stackText.Text = string.Empty;
        }
	}
}
