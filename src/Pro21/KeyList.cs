using System;

namespace RenraDex.Keyboard.Pro21
{
    //PKB20A按键列表
    public class KeyList
    {
        /// <summary>
        /// Indexed by Windows virtual-key code, each entry holding {row, col} in the app key grid.
        /// {255,255} marks a code with no key on this board. The table ends at 0xDE, so any code
        /// above that is out of range and must be checked before indexing.
        /// </summary>
        public static readonly byte[,] VK_TO_INDEX = new byte[,] {
            {255,255},//0x00
            {255,255},//0x01
            {255,255},//0x02
            {255,255},//0x03
            {255,255},//0x04
            {255,255},//0x05
            {255,255},//0x06
            {255,255},//0x07
            {1,13},//0x08 BACKSPACE            //退格键 
            {2,0},//0x09 TAB                     //  
            {255,255},//0x0A                      //  
            {255,255},//0x0B                      //  
            {255,255},//0x0C  CLEAR               //  
            {3,13},//0x0D ENTER                  //ENTER 
            {255,255},//0x0E                      // 
            {255,255},//0x0F                      // 
            {255,255},//0x10                      // 
            {255,255},//0x11                      // 
            {255,255},//0x12                      // 
            {0,16},   //0x13 PAUSE                //  
            {3,0},    //0x14 CAPS                 //   
            {255,255},//0x15 Hanguel              //   
            {255,255},//0x16                      //   
            {255,255},//0x17 Junja                //   
            {255,255},//0x18 Final                //  
            {255,255},//0x19 Hanja                //  
            {255,255},//0x1A                      //   
            {0,0},    //0x1B ESC                  //  
            {255,255},//0x1C  Convert             //  
            {255,255},//0x1D Nonconvert           //  
            {255,255},//0x1E	Accept              // 
            {255,255},//0x1F	Mode change request // 
            {5,6},    //0x20	SPACE               // 
            {1,16},   //0x21	PGUP                // 
            {2,16},   //0x22	PGDN                // 
            {2,15},   //0x23	END                 //  
            {1,15},   //0x24	HOME                // 
            {5,14},   //0x25	LEFT                //  
            {4,15},   //0x26	UP                  // 
            {5,16},   //0x27	RIGHT               // 
            {5,15},   //0x28	DOWN                // 
            {255,255},//0x29	Select              // 
            {255,255},//0x2A	Print               // 
            {255,255},//0x2B	Execute             // 
            {0,14},   //0x2C	Snapshot            // 
            {1,14},   //0x2D	Insert              // 
            {2,14},   //0x2E	Delete              //
            {255,255},//0x2F	Help                //
            {1,10},   //0x30	0                    
            {1,1},    //0x31	1                  
            {1,2},    //0x32	2                  
            {1,3},    //0x33	3                  
            {1,4},    //0x34	4                   
            {1,5},    //0x35	5                 
            {1,6},   //0x36	6                
            {1,7},   //0x37	7                
            {1,8},   //0x38	8                
            {1,9},   //0x39	9                
            {255,255},//0x3A
            {255,255},//0x3B
            {255,255},//0x3C
            {255,255},//0x3D
            {255,255},//0x3E
            {255,255},//0x3F
            {255,255},//0x40
            {3,1},    //0x41 A    
            {4,6},    //0x42 B    
            {4,4},    //0x43 C    
            {3,3},    //0x44 D    
            {2,3},    //0x45 E    
            {3,4},    //0x46 F    
            {3,5},   //0x47 G    
            {3,6},   //0x48 H    
            {2,8},   //0x49 I    
            {3,7},   //0x4A J    
            {3,8},   //0x4B K    
            {3,9},   //0x4C L    
            {4,8},   //0x4D M    
            {4,7},   //0x4E N    
            {2,9},   //0x4F O    
            {2,10},   //0x50 P    
            {2,1},    //0x51 Q    
            {2,4},    //0x52 R    
            {3,2},    //0x53 S    
            {2,5},    //0x54 T    
            {2,7},    //0x55 U    
            {4,5},    //0x56 V    
            {2,2},    //0x57 W    
            {4,3},    //0x58 X    
            {2,6},    //0x59 Y    
            {4,2},    //0x5A Z    
            {5,1},    //0x5B Left Win      
            {255,255},//0x5C Right Win                 
            {5,12},   //0x5D Apps                      
            {255,255},//0x5E                            
            {255,255},//0x5F                             
            {5,17},   //0x60 Keypad 0                   
            {4,17},   //0x61 Keypad 1                   
            {4,18},   //0x62 Keypad 2                   
            {4,19},   //0x63 Keypad 3                   
            {3,17},   //0x64 Keypad 4                  
            {3,18},   //0x65 Keypad 5                   
            {3,19},   //0x66 Keypad 6                    
            {2,17},   //0x67 Keypad 7                   
            {2,18},   //0x68 Keypad 8                    
            {2,19},   //0x69 Keypad 9                   
            {1,19},   //0x6A Keypad *                    
            {3,20},   //0x6B Keypad +                   
            {4,17},   //0x6c Keypad 00                   
            {1,20},   //0x6D Keypad -                    
            {5,19},   //0x6E Keypad .                  
            {1,18},   //0x6F Keypad /                    
            {0,2},    //0x70 F1                          
            {0,3},    //0x71 F2                          
            {0,4},    //0x72 F3                          
            {0,5},    //0x73 F4                          
            {0,6},    //0x74 F5                          
            {0,7},    //0x75 F6                          
            {0,8},    //0x76 F7                         
            {0,9},    //0x77 F8                         
            {0,10},   //0x78 F9                         
            {0,11},   //0x79 F10                       
            {0,12},   //0x7A F11                        
            {0,13},   //0x7B F12                       
            {255,255},//0x7C                              
            {255,255},//0x7D                             
            {255,255},//0x7E                              
            {255,255},//0x7F                             
            {255,255},//0x80                             
            {255,255},//0x81                           
            {255,255},//0x82                     
            {255,255},//0x83                             
            {255,255},//0x84                              
            {255,255},//0x85                             
            {255,255},//0x86                           
            {255,255},//0x87                           
            {255,255},//0x88                           
            {255,255},//0x89                             
            {255,255},//0x8A                            
            {255,255},//0x8B                            
            {255,255},//0x8C                           
            {255,255},//0x8D                             
            {255,255},//0x8E                            
            {255,255},//0x8F                            
            {1,17},   //0x90 Num Lock                    
            {0,15},   //0x91 Scroll Lock                 
            {255,255},//0x92                              
            {255,255},//0x93                               
            {255,255},//0x94                                
            {255,255},//0x95                               
            {255,255},//0x96                              
            {255,255},//0x97                                
            {255,255},//0x98                            
            {255,255},//0x99                               
            {255,255},//0x9A                              
            {255,255},//0x9B                              
            {255,255},//0x9C                              
            {255,255},//0x9D                              
            {255,255},//0x9E                              
            {255,255},//0x9F                                
            {4,0},   //0xA0 Left shift                  
            {4,13},   //0xA1 Right shift               
            {5,0},   //0xA2 Left control               
            {5,13},   //0xA3 Right Control               
            {5,2},   //0xA4 Left Alt                    
            {5,10},   //0xA5 Right Alt                   
            {255,255},//0xA6 Browser Back                
            {255,255},//0xA7 Browser Forward              
            {255,255},//0xA8 Browser Refresh            
            {255,255},//0xA9 Browser Stop                 
            {255,255},//0xAA Browser Search             
            {255,255},//0xAB Browser Favorites           
            {255,255},//0xAC Browser Start and Home     
            {255,255},//0xAD Volume Mute                  
            {255,255},//0xAE Volume Down                 
            {255,255},//0xAF Volume Up                    
            {255,255},//0xB0 Next Track                 
            {255,255},//0xB1 Previous Track               
            {255,255},//0xB2 Stop Media                    
            {255,255},//0xB3 Play/Pause Media            
            {255,255},//0xB4 Start Mail                  
            {255,255},//0xB5 Select Media                 
            {255,255},//0xB6 Start Application 1         
            {255,255},//0xB7 Start Application 2         
            {255,255},//0xB8                              
            {255,255},//0xB9                              
            {3,10},   //0xBA ';:' for US                   
            {1,12},   //0xBB '+' any country              
            {4,9},    //0xBC ',' any country               
            {1,11},   //0xBD '-' any country               
            {4,10},   //0xBE '.' any country               
            {4,11},   //0xBF '/?' for US                   
            {1,0},    //0xC0 '`~' for US                   
            {255,255},//0xC1                               
            {255,255},//0xC2                               
            {255,255},//0xC3                               
            {255,255},//0xC4                                
            {255,255},//0xC5                               
            {255,255},//0xC6                               
            {255,255},//0xC7                               
            {255,255},//0xC8                               
            {255,255},//0xC9                               
            {255,255},//0xCA                               
            {255,255},//0xCB                               
            {255,255},//0xCC                               
            {255,255},//0xCD                               
            {255,255},//0xCE                               
            {255,255},//0xCF                               
            {255,255},//0xD0                                
            {255,255},//0xD1                               
            {255,255},//0xD2                               
            {255,255},//0xD3                               
            {255,255},//0xD4                               
            {255,255},//0xD5                               
            {255,255},//0xD6                               
            {255,255},//0xD7                               
            {255,255},//0xD8                               
            {255,255},//0xD9                               
            {255,255},//0xDA                                
            {2,11},  //0xDB  '[{' for US                    
            {2,13},   //0xDC  '\|' for US                    
            {2,12},  //0xDD  ']}' for US                    
            {3,11}   //0xDE  ''"' for US                    
        };
        /// <summary>
        /// Only changes row and col for Enter (0x0D) when bits 8 to 11 equal 1. For example 0x10D
        /// gives row 5, col 20, while plain 0x0D keeps the table's {3,13}.
        /// </summary>
        public static void EnterDetected(int vkCode,ref byte row,ref byte col)
        {
            // The second test keeps only bits 0xF00, so 0x10D matches but 0x30D does not.
            if (((vkCode & 0xff) == 0x0D) && ((vkCode & 0xF00) == 0x100))
            {
                row = 5;
                col = 20;
            }
        }
        /// <summary>
        /// Columns from 0x11 (17) upward are the right-hand block (Num Lock, keypad, and row 5 col
        /// 20). A 0xFF row or col is the unmapped marker from VK_TO_INDEX and is never physical.
        /// </summary>
        public static bool IsPhyKey(byte appRow, byte appCol)
        {
            if (appCol != 0xff && appRow != 0xff)
            {
                if (appCol >= 0x11)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        /// Maps an app grid position to a physical index. The two remapped positions must match the
        /// reverse cases in PhyToAppIndex, otherwise a round trip changes the key.
        /// </summary>
        public static void AppToPhyIndex(ref byte appRow, ref byte appCol)
        {
            //BACK
            if ((appCol == 13) && (appRow == 1))
            {
                // App {1,13} maps to physical {0,3}.
                appRow = 0;
                appCol = 3;
            }
            //TAB
            else if ((appCol == 0) && (appRow == 2))
            {
                // App {2,0} maps to physical {0,1}.
                appRow = 0;
                appCol = 1;
            }
            else if ((appCol != 0) || (appRow != 0))
            {
                // Keypad columns 17 to 20 become 0 to 3. For example keypad 5 at app {3,18}
                // becomes {3,1}. Position {0,0} is left alone.
                if (appCol >= 0x11)
                {
                    //右边键区映射转换
                    appCol -= 0x11;
                }
            }
        }
        /// <summary>
        /// Reverse of AppToPhyIndex. Physical {0,3} and {0,1} go back to the two keys that were
        /// remapped, and every other position except {0,0} with col 0 to 3 gets 17 added.
        /// </summary>
        public static void PhyToAppIndex(ref byte appRow, ref byte appCol)
        {
            // Physical {0,3} maps back to app {1,13}.
            if ((appCol == 3) && (appRow == 0))
            {
                appRow = 1;
                appCol = 13;
            }
            else if ((appCol == 1) && (appRow == 0))
            {
                appRow = 2;
                appCol = 0;
            }
            else if ((appCol != 0) || (appRow != 0))
            {           
                //左边键区映射转换
                if (appCol <= 3)
                    appCol += 0x11;
            }
        }
        /// <summary>
        /// Display names indexed by [row, col] in the same grid VK_TO_INDEX uses, 6 rows by 21
        /// columns. Every row must keep exactly 21 entries or the array initializer will not
        /// compile. An empty string marks a grid slot with no key.
        /// </summary>
        public static readonly string[,] keyStr = new string[,] {
            {
                StringTable.Get(19046),"",
                StringTable.Get(19056),
                StringTable.Get(19064),
                StringTable.Get(19072),
                StringTable.Get(19080),
                StringTable.Get(19088),
                StringTable.Get(19096),
                StringTable.Get(19104),
                StringTable.Get(19112),
                StringTable.Get(19120),
                StringTable.Get(19128),
                StringTable.Get(19138),
                StringTable.Get(19148),
                StringTable.Get(35368),
                StringTable.Get(50566),
                StringTable.Get(35378),
                StringTable.Get(19046),
                StringTable.Get(19338),
                StringTable.Get(90562),
                StringTable.Get(19264)
            },
            {
                StringTable.Get(19216),
                StringTable.Get(19222),
                StringTable.Get(1086),
                StringTable.Get(19228),
                StringTable.Get(4806),
                StringTable.Get(6026),
                StringTable.Get(19234),
                StringTable.Get(19240),
                StringTable.Get(19246),
                StringTable.Get(19252),
                StringTable.Get(4800),
                StringTable.Get(3516),
                StringTable.Get(19258),
                StringTable.Get(19264),
                StringTable.Get(50584),
                StringTable.Get(19630),
                StringTable.Get(50600),
                StringTable.Get(19276),
                StringTable.Get(19286),
                StringTable.Get(19300),
                StringTable.Get(19314)
            },
            {
                StringTable.Get(19338),
                StringTable.Get(19348),
                StringTable.Get(19354),
                StringTable.Get(19360),
                StringTable.Get(19366),
                StringTable.Get(19372),
                StringTable.Get(19378),
                StringTable.Get(19384),
                StringTable.Get(19390),
                StringTable.Get(19396),
                StringTable.Get(19402),
                StringTable.Get(19408),
                StringTable.Get(19414),
                StringTable.Get(19420),
                StringTable.Get(19158),
                StringTable.Get(19790),
                StringTable.Get(50616),
                StringTable.Get(19426),
                StringTable.Get(19440),
                StringTable.Get(19454),""
            },
            {
                StringTable.Get(19496),
                StringTable.Get(19508),
                StringTable.Get(19514),
                StringTable.Get(19520),
                StringTable.Get(19526),
                StringTable.Get(19532),
                StringTable.Get(19538),
                StringTable.Get(19544),
                StringTable.Get(19550),
                StringTable.Get(19556),
                StringTable.Get(19562),
                StringTable.Get(19568),"",
                StringTable.Get(19574),"","","",
                StringTable.Get(19588),
                StringTable.Get(19602),
                StringTable.Get(19616),
                StringTable.Get(19468)
            },
            {
                StringTable.Get(19642),"",
                StringTable.Get(19660),
                StringTable.Get(19666),
                StringTable.Get(19672),
                StringTable.Get(19678),
                StringTable.Get(19684),
                StringTable.Get(19690),
                StringTable.Get(19696),
                StringTable.Get(19702),
                StringTable.Get(17728),
                StringTable.Get(19708),"",
                StringTable.Get(19714),"",
                StringTable.Get(19732),"",
                StringTable.Get(19738),
                StringTable.Get(19752),
                StringTable.Get(19766),""
            },
            {
                StringTable.Get(19800),
                StringTable.Get(19816),
                StringTable.Get(19830),"","","",
                StringTable.Get(19844),"","","",
                StringTable.Get(19858),
                StringTable.Get(90570),
                StringTable.Get(19942),
                StringTable.Get(25164),
                StringTable.Get(19896),
                StringTable.Get(19902),
                StringTable.Get(19908),
                StringTable.Get(19914),"",
                StringTable.Get(19928),
                StringTable.Get(19780)
            }
        };
        #region MOUSE
        /// <summary>
        /// Indexed by ModKey/ProgKey mouseButton values. Indexes 0 and 3 are empty. Indexes 5 to 10
        /// are the wheel and movement indexes defined below, so the two must stay in step.
        /// </summary>
        public static readonly string[] mouseStr = new string[] {
            "",
            StringTable.Get(19954),
            StringTable.Get(19968),
            "",
            StringTable.Get(19982),
            StringTable.Get(19996),
            StringTable.Get(20016),
            StringTable.Get(20040),
            StringTable.Get(20060),
            StringTable.Get(20084),
            StringTable.Get(20108)
        };
        /// <summary>
        /// These are fields, not constants, so other code can change them at run time.
        /// </summary>
        public static byte WHEEL_UP_INDEX = 0x05;
        public static byte WHEEL_DOWN_INDEX = 0x06;
        public static byte MOUSE_UP_INDEX = 0x07;
        public static byte MOUSE_DOWN_INDEX = 0x08;
        public static byte MOUSE_LEFT_INDEX = 0x09;
        public static byte MOUSE_RIGHT_INDEX = 0x0A;
        #endregion
    }
}
