/*
 * Wraps one step of a ProgKey macro for list display, reading the key or mouse name, press status
 * and interval from the ProgKey's per-step arrays at a fixed index. Editing Interval writes
 * straight into the shared ProgKey.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.ID68
{
    public class ProgStep:INotifyPropertyChanged//继承属性更改通知
    {
        private ProgKey prog;
        private int curStep;
        private int step;

        public event PropertyChangedEventHandler PropertyChanged;//声明事件，PropertyChanged是自定义的类变量名
        internal void OnPropertyChanged(string propertyName)//声明方法
        {
            if (PropertyChanged != null)//如果属性名为PropertyChanged不为空
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));//则进行调用方法，方法的参数：1.事件来源（类）,2事件处理类传递的对象（属性）
        }
        //prog参数为ProgKey类型，curStep和step都是代表快捷键步骤int类型的参数
        public ProgStep(ProgKey prog,int curStep)
        {
            this.prog = prog;//this前面加prog是代表为参数定义类里的prog变量赋值
            this.curStep = curStep;//在定义类中声明的curStep成员变量
            Step = this.curStep+1;//显示的步骤号从1开始
        }
        //步骤属性值get访问器
        public int Step
        {
            get { return step; }
            set { step = value; }
        }

        //声明"按键"的属性名
        public string Name
        {
            //如果按键类型是0，则
            get
            {
                // Type 0 names a key by row and column, type 1 a mouse button; any other type
                // throws rather than returning text.
                if (prog.type[curStep] == 0)
                    return KeyList.keyStr[prog.keyRow[curStep], prog.keyCol[curStep]];//键盘行号和列号对应的快捷按键的行列号
                else if (prog.type[curStep] == 1)
                    return KeyList.mouseStr[prog.mouseButton[curStep]];//鼠标按键对应的名称
                else
                    throw new Exception("类型不存在");//throw抛出异常
            }

        }
        //状态更改
        public string Status
        {
            get { return prog.status[curStep] == 1 ? "按下" : "未按下"; }
        }
        //时间间隔表示该快捷键动作的时间长短
        public string Interval
        {
            get { return prog.interval[curStep].ToString(); }//装换int型string
            set {
                // Convert.ToUInt16 throws on text that is not a number or lies outside 0 to 65535,
                // so nothing is stored and no event is raised; otherwise the value goes into the
                // shared ProgKey.
                prog.interval[curStep] = Convert.ToUInt16(value);//字符串转换为uint16位
                OnPropertyChanged("Interval");
            }
        }
    }
}
