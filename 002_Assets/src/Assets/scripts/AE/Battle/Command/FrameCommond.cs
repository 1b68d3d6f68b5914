namespace Messages
{
    /// <summary>
    /// 按帧执行的战斗指令，录像中按帧序列化保存并在回放时执行
    /// </summary>
    public interface FrameCommond
    {
        void Apply();
    }
}
