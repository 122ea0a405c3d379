/*
 * ObjectFactory<T> keeps one lazily created static Pool<T> per type T, filled with 50 new objects
 * on first use, and routes NewInstance and Retrieve to its Pop and Push. Pool<T> keeps objects in
 * a doubly linked list of Element<T> nodes reached through one head pointer. Nodes from the head
 * along Next hold available objects, and nodes reached through Pre have been emptied by Pop. Pop
 * takes the head value, clears it and steps forward, while Push steps back and refills, so nodes
 * are reused rather than freed. An empty node holds default(T).
 */
namespace Utils
{
    /// <summary>
    /// 对象创建器，用于创建指定类型的对象实例，对象保存在池子里，用的时候取出来，不用的时候还回去
    /// </summary>
    public class ObjectFactory<T> where T : new()
    {
        /// <summary>
        /// 池子实例
        /// </summary>
        private static Pool<T> instance = null;

        /// <summary>
        /// 获取池子实例
        /// </summary>
        private static Pool<T> Instance
        {
            get
            {
                // The pool is created on first access, so calling Retrieve before any NewInstance
                // still allocates the 50 objects.
                if (instance == null)
                {
                    //50：预创建对象的个数
                    instance = Pool<T>.AllocatePool(50);
                }

                return instance;
            }
        }

        /// <summary>
        /// 从池子获取一个对象
        /// </summary>
        public static T NewInstance()
        {
            return Instance.Pop();
        }

        /// <summary>
        /// 将对象重新用回池子中
        /// </summary>
        public static void Retrieve(T t)
        {
            Instance.Push(t);
        }
    }

    /// <summary>
    /// 对象池
    /// </summary>
    public class Pool<T> where T : new()
    {
        //构造池子时，需要创建核心节点的个数
        int coreCount;

        //节点总个数
        int capacity;

        //可用的节点数量
        int validSize;

        //head是池子的头指针
        private Element<T> element;

        /// <summary>
        /// 构造方法
        /// </summary>
        private Pool(int coreCount)
        {
            this.coreCount = coreCount;
            validSize = 0;
        }

        /// <summary>
        /// 创建池子并预创建指定个数的节点
        /// </summary>
        public static Pool<T> AllocatePool(int coreCount = 50)
        {
            Pool<T> pool = new Pool<T>(coreCount);
            pool.AddElement(coreCount);
            return pool;
        }

        /// <summary>
        /// 往池子里面添加元素
        /// </summary>
        private void AddElement(int count)
        {
            // Each new node is inserted directly before the head and becomes the new head, so
            // emptied nodes stay on the Pre side. Example: a fresh pool with count 3 builds C <->
            // B <-> A, with C as the head.
            capacity += count;
            for (int i = 0; i < count; i++)
            {
                //如果此链表中没有元素，就直接加进去
                if (element == null)
                {
                    element = new Element<T>(new T());
                }
                else
                {
                    // A head emptied by Pop at the tail is refilled in place instead of getting a
                    // new node in front.
                    if (element.Value != null)
                    {
                        Element<T> temp = element;

                        //第二个元素为head，第一个元素为新元素；head.pre：新元素，head.next：老数据
                        element = new Element<T>(new T());
                        element.Next = temp;
                        element.Pre = temp.Pre;
                        if (temp.Pre != null)
                        {
                            temp.Pre.Next = element;
                        }
                        temp.Pre = element;
                    }
                    else
                    {
                        //头节点的值为空，就直接给头节点赋值
                        element.Value = new T();
                    }
                }

                validSize++;
            }
        }

        /// <summary>
        /// 向外部吐出一个节点
        /// </summary>
        public T Pop()
        {
            //头节点是可用的节点
            T tl = element.Value;

            // An empty head means every object has been handed out. Growing by 10 refills the head
            // and inserts 9 new nodes before it. Example: after 50 Pops on a fresh pool, the next
            // Pop raises capacity to 60 and returns a new object.
            if (tl == null)
            {
                AddElement(10);
                tl = element.Value;
            }

            tl = element.Value;
            element.Value = default(T);

            // At the tail the head stays on the emptied node, and the next Pop or Push finds it
            // through its empty value.
            if (element.Next != null)
            {
                element = element.Next;
            }

            validSize--;
            return tl;
        }

        /// <summary>
        /// 外部往池子里面丢节点
        /// </summary>
        public void Push(T t)
        {
            // An emptied head at the tail is refilled in place; otherwise the head steps back to
            // the most recently emptied node. When the head holds a value and has no Pre node, the
            // pushed object is not stored.
            if (element.Value == null)
            {
                element.Value = t;
                validSize++;
            }
            else if (element.Pre != null)
            {
                //前移head指针
                element = element.Pre;
                element.Value = t;
                validSize++;
            }
        }
    }

    /// <summary>
    /// 节点
    /// </summary>
    public class Element<T> where T : new()
    {
        /// <summary>
        /// 节点的值
        /// </summary>
        private T value = default(T);

        /// <summary>
        /// 后一个节点
        /// </summary>
        private Element<T> next;

        /// <summary>
        /// 前一个节点
        /// </summary>
        private Element<T> pre;

        /// <summary>
        /// A new node starts unlinked; Pool sets its Next and Pre links.
        /// </summary>
        public Element(T t)
        {
            value = t;
        }

        /// <summary>
        /// 获取节点的值
        /// </summary>
        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 获取节点的后继节点
        /// </summary>
        public Element<T> Next
        {
            get { return next; }
            set { next = value; }
        }

        /// <summary>
        /// 获取节点的前继节点
        /// </summary>
        public Element<T> Pre
        {
            get { return pre; }
            set { pre = value; }
        }
    }
}
