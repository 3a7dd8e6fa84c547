namespace PelnoNex.UI
{
    public delegate void EmptyDelegate();
    public delegate void AddChangeDelItemInvoker(object obj);
}
