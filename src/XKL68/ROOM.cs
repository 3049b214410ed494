namespace RenraDex.Keyboard.XKL68//static 声卡驱动程序
{

}
