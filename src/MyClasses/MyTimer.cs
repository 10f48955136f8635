namespace MyClasses
{
    /// <summary>
    /// Counts up the time given to Update; IsJustDone is true only after the update that reaches the duration.
    /// </summary>
    public class MyTimer
    {
        private float _duration;
        private float _elapsed;
        private bool _isJustDone;

        public MyTimer(float duration)
        {
            _duration = duration;
        }

        public void Update(float deltaTime)
        {
            bool isDone = _elapsed >= _duration;
            _elapsed += deltaTime;
            _isJustDone = !isDone && _elapsed >= _duration;
        }

        public bool IsJustDone()
        {
            return _isJustDone;
        }
    }
}
