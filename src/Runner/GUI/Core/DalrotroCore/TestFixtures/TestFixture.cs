namespace DalrotroCore.TestFixtures
{
    /// <summary>
    /// One Unity test source built for one variant and platform, with the test cases it declares.
    /// </summary>
    public class TestFixture
    {
        /// <summary>
        /// The source's file name without extension, e.g. "test_add".
        /// </summary>
        public string Name { get; set; }
        public string Target { get; set; }
        public string Variant { get; set; }
        public string Platform { get; set; }
        /// <summary>
        /// The source's path under the project's source folder, e.g. "math/test_add.c".
        /// </summary>
        public string TestFullName { get; set; }
        /// <summary>
        /// The test's path in the tree, e.g. "Example\Debug\x86\math\test_add".
        /// </summary>
        public string NameSpace { get; set; }
        public string[] Cases { get; set; }
    }
}
