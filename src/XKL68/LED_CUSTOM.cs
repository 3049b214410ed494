namespace RenraDex.Keyboard.XKL68//static LED自定义保存载体
{
    
}
