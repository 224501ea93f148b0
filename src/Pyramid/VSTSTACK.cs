/*
 * Holds three private pointers that track a position within a stack of STACK entries and blocks.
 */
namespace Pyramid
{
    unsafe struct VSTStruct
    {
        private void* st_cur;
        private STACK* st_sp;
        private void* st_cur_block;
    }
}
